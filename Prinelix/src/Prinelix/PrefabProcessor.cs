using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prinelix
{
    // Fills the empty PREFAB_PROCESSOR_* fields of every behaviour in a prefab, once, when the prefab is
    // loaded (Prefabs.Initialize); the copies made from the prefab get the filled fields.
    public static class PrefabProcessor
    {
        public static void Process(GameObject prefab)
        {
            foreach (MonoBehaviour behaviour in prefab.GetComponentsInChildren<MonoBehaviour>(true))
            {
                for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = field.GetCustomAttribute<PrefabProcessorAttribute>();
                        if (attribute != null && IsEmpty(field.GetValue(behaviour)))
                        {
                            field.SetValue(behaviour, attribute.Find(behaviour, field.FieldType));
                        }
                    }
                }
            }
        }

        private static bool IsEmpty(object value)
        {
            return value == null || (value is Object unityObject && !unityObject) || (value is Array array && array.Length == 0);
        }
    }
}
