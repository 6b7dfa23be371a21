/*
 * An empty ScriptableObject type with no data or behaviour.
 */
using UnityEngine;

public class NullAsset: ScriptableObject
{
}
