using System;
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
    /// <summary>
    /// This is the type the property drawer edits in place of int.
    /// </summary>
    public System.Type propType;
    public BitMaskAttribute (System.Type aType)
    {
        //Change the type of the edited element from int to the byte-sized one.
        propType = aType;
    }
}
