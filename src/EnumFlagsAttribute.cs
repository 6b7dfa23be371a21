/*
 * Unity property attribute that stores the Type passed to its constructor in propType.
 */
using UnityEngine;
using System;

public class EnumFlagsAttribute : PropertyAttribute
{
    public System.Type propType;

    public EnumFlagsAttribute(System.Type aType)
    {
        propType = aType;
    }
}
