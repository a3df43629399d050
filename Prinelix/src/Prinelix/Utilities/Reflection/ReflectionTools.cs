using System;
using System.Reflection;

namespace Prinelix.Utilities.Reflection
{
    public static class ReflectionTools
    {
        // The member's [Description] text, or its name when it has none.
        public static string GetDescriptionAttribute(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute description = field?.GetCustomAttribute<DescriptionAttribute>();
            return description != null ? description.Description : value.ToString();
        }
    }
}
