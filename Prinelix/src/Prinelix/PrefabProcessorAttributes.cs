/*
 * These attributes tell PrefabProcessor where to fill a marked field from: one component or an
 * array of them, taken from the owner's own object or from it and its children, inactive ones
 * included. Each Find returns the value to assign.
 */
using System;
using UnityEngine;

namespace Prinelix
{
    // Marks a field that PrefabProcessor fills from the object's own components, as the name says.
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PrefabProcessorAttribute : Attribute
    {
        public abstract object Find(Component owner, Type fieldType);

        /// <summary>
        /// Copies the found components into an array of the field's own element type, so the result
        /// fits a field typed, say, MeshFilter[] rather than Component[].
        /// </summary>
        protected static Array ToArray(Component[] components, Type arrayType)
        {
            Array array = Array.CreateInstance(arrayType.GetElementType(), components.Length);
            Array.Copy(components, array, components.Length);
            return array;
        }
    }

    public sealed class PREFAB_PROCESSOR_GetComponentAttribute : PrefabProcessorAttribute
    {
        public override object Find(Component owner, Type fieldType) => owner.GetComponent(fieldType);
    }

    public sealed class PREFAB_PROCESSOR_GetComponentsAttribute : PrefabProcessorAttribute
    {
        /// <summary>
        /// fieldType is the array type, and its element type picks which components are fetched.
        /// </summary>
        public override object Find(Component owner, Type fieldType) => ToArray(owner.GetComponents(fieldType.GetElementType()), fieldType);
    }

    public sealed class PREFAB_PROCESSOR_GetComponentInChildrenAttribute : PrefabProcessorAttribute
    {
        public override object Find(Component owner, Type fieldType) => owner.GetComponentInChildren(fieldType, true);
    }

    public sealed class PREFAB_PROCESSOR_GetComponentsInChildrenAttribute : PrefabProcessorAttribute
    {
        public override object Find(Component owner, Type fieldType) => ToArray(owner.GetComponentsInChildren(fieldType.GetElementType(), true), fieldType);
    }
}
