// Stand-in for Full Inspector: BaseBehavior, a MonoBehaviour base whose Awake (where the library
// restores its own serialized fields) has nothing to restore here, because the engine stand-in copies
// every field itself; and the inspector layout attributes, which only carry their settings.
using System;
using UnityEngine;

namespace FullInspector
{
    public class BaseBehavior : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorHeaderAttribute : Attribute
    {
        public readonly string Header;
        public InspectorHeaderAttribute(string header) { Header = header; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorMarginAttribute : Attribute
    {
        public readonly int Margin;
        public InspectorMarginAttribute(int margin) { Margin = margin; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorNameAttribute : Attribute
    {
        public readonly string DisplayName;
        public InspectorNameAttribute(string displayName) { DisplayName = displayName; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorRangeAttribute : Attribute
    {
        public readonly float Min, Max;
        public InspectorRangeAttribute(float min, float max) { Min = min; Max = max; }
    }

    // The condition names a bool field, property or method of the same object.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorShowIfAttribute : Attribute
    {
        public readonly string ConditionalMemberName;
        public InspectorShowIfAttribute(string conditionalMemberName) { ConditionalMemberName = conditionalMemberName; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorHideIfAttribute : Attribute
    {
        public readonly string ConditionalMemberName;
        public InspectorHideIfAttribute(string conditionalMemberName) { ConditionalMemberName = conditionalMemberName; }
    }
}
