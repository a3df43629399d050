using System;
using System.Reflection;
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    public static class Extensions
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Rich text: the text in capitals, coloured hex ("RRGGBB"), by default the game's highlight.
        public static string ColorUppercase(this string text, string hex = "FFE400")
        {
            return "<color=#" + hex + ">" + text.ToUpperInvariant() + "</color>";
        }

        // The first descendant with that name, depth first; null when there is none.
        public static Transform SearchTransform(this Transform transform, string name)
        {
            return transform.FindNestedChild(name);
        }

        public static T SearchTransform<T>(this Transform transform, string name) where T : Component
        {
            Transform found = transform.FindNestedChild(name);
            return found != null ? found.GetComponent<T>() : null;
        }

        public static GameObject FindGameObject(GameObject parent, string name)
        {
            Transform found = parent.transform.FindNestedChild(name);
            return found != null ? found.gameObject : null;
        }

        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }

        // The toggle's ButtonText shows ON or OFF and follows the toggle from now on.
        public static void SwitchToggleText(this Toggle toggle)
        {
            Text text = toggle.transform.SearchTransform<Text>("ButtonText");
            if (text == null)
                return;
            text.text = toggle.isOn ? "ON" : "OFF";
            toggle.onValueChanged.AddListener(value => text.text = value ? "ON" : "OFF");
        }

        // Reads a field of any access, declared by the object's type or one of its bases.
        public static object GetPrivateFieldValue(this object obj, string fieldName)
        {
            return Field(obj.GetType(), fieldName).GetValue(obj);
        }

        // Reads a field declared by T (or one of its bases), for an object seen as T.
        public static object GetPrivateFieldValue<T>(this object obj, string fieldName)
        {
            return Field(typeof(T), fieldName).GetValue(obj);
        }

        public static void SetPrivateFieldValue(this object obj, string fieldName, object value)
        {
            obj.GetType().SetPrivateFieldValue(obj, fieldName, value);
        }

        // Writes a field declared by type (or one of its bases); a number is converted to the field's
        // type (an int into a float or enum field).
        public static void SetPrivateFieldValue(this Type type, object obj, string fieldName, object value)
        {
            FieldInfo field = Field(type, fieldName);
            if (value != null && !field.FieldType.IsInstanceOfType(value))
                value = field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : Convert.ChangeType(value, field.FieldType);
            field.SetValue(obj, value);
        }

        private static FieldInfo Field(Type type, string fieldName)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(fieldName, FieldFlags);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(type.Name, fieldName);
        }

        // The catalogue entry for this object's SaveablePrefab as it stands.
        public static PrefabReference GetPrefabReferences(this GameObject gameObject)
        {
            SaveablePrefab prefab = gameObject.GetComponent<SaveablePrefab>();
            return new PrefabReference(prefab != null ? prefab.PrefabId : null, prefab);
        }

        // Gives the object's SaveablePrefab (added if missing) that id; returns its catalogue entry.
        public static PrefabReference AddPrefabReferences(this GameObject gameObject, string prefabId)
        {
            SaveablePrefab prefab = gameObject.GetOrAddComponent<SaveablePrefab>();
            prefab.PrefabId = prefabId;
            return new PrefabReference(prefabId, prefab);
        }
    }
}
