/*
 * Empty property attribute that works purely as a marker on fields.
 */
using UnityEngine;

public class FxMathFloat : PropertyAttribute
{
}
