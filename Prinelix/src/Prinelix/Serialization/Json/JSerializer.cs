/*
 * Converts between object graphs and JObject trees by reflection. Serialize dispatches on the
 * runtime type of the value; Deserialize is driven by the requested type. Both recurse through
 * collections and public instance fields. Components can't be constructed, so a per-type
 * IComponentSerializer writes them, and DeserializeInto loads them onto an existing instance. A
 * value that can't be mapped or a field that is required but missing is reported as a
 * JSerializerException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Prinelix.Serialization.Json
{
    // Turns values into JObjects and back: strings, bools, numbers, enums (by name), DateTime, the
    // engine's math structs and plain classes (by public fields), arrays and lists, and the components
    // below. A Transform is kept in local space, as the callers read it back.
    public static class JSerializer
    {
        /// <summary>
        /// Keyed by exact component type, but GetComponentSerializer also walks base types, so a
        /// RectTransform uses the Transform entry. Supporting another component type means adding
        /// an entry here.
        /// </summary>
        private static readonly Dictionary<Type, IComponentSerializer> _componentSerializers = new Dictionary<Type, IComponentSerializer>
        {
            { typeof(Transform), new TransformSerializer() },
            { typeof(Rigidbody), new RigidbodySerializer() },
            { typeof(SphereCollider), new SphereColliderSerializer() },
        };

        public static JObject Serialize(object value)
        {
            // Case order matters: string is IEnumerable and must be matched before the collection
            // case, float before the primitive fallback so it keeps its short text form, and
            // Component before UnityEngine.Object.
            switch (value)
            {
                case null:
                    return JObject.CreateNull();
                case string text:
                    return JObject.CreateString(text);
                case bool flag:
                    return JObject.CreateBool(flag);
                case float number:
                    return JObject.CreateNumber(number);
                case Enum enumValue:
                    return JObject.CreateString(enumValue.ToString());
                case DateTime time:
                    // The "o" format keeps the DateTime kind and its full ticks, so the
                    // RoundtripKind parse in Deserialize restores both.
                    return JObject.CreateString(time.ToString("o", CultureInfo.InvariantCulture));
                case Component component:
                    // The test uses the engine's Object bool, so a destroyed component is saved as
                    // null instead of being read.
                    return component ? GetComponentSerializer(component.GetType()).Serialize(component) : JObject.CreateNull();
                case UnityEngine.Object unityObject:
                    throw new JSerializerException("Can't serialize a " + unityObject.GetType().Name + ".");
                // Lists, arrays and any other sequences become JSON arrays, one item at a time.
                case IEnumerable items:
                    JObject array = JObject.CreateArray();
                    foreach (object item in items)
                    {
                        array.Add(Serialize(item));
                    }
                    return array;
            }

            Type type = value.GetType();
            // The remaining primitives and decimal are all stored as doubles, so decimal 0.1m is
            // written as 0.1.
            if (type.IsPrimitive || value is decimal)
            {
                return JObject.CreateNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            // Everything else becomes an object of its public instance fields, and properties are
            // not saved; a Vector3, for example, becomes {"x":…,"y":…,"z":…}.
            var data = new JObject();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                data.AddField(field.Name, Serialize(field.GetValue(value)));
            }
            return data;
        }

        public static T Deserialize<T>(JObject data)
        {
            return (T)Deserialize(data, typeof(T));
        }

        // Components can't be created from data; their state is loaded into a live one.
        public static void DeserializeInto(JObject data, object target)
        {
            // A C# null and a JSON null both throw, because there is nothing to fill the target
            // with.
            if (data == null || data.IsNull())
            {
                throw new JSerializerException("No data to load into " + target + ".");
            }
            if (target is Component component)
            {
                GetComponentSerializer(component.GetType()).Deserialize(data, component);
            }
            else
            {
                DeserializeFields(data, target);
            }
        }

        private static object Deserialize(JObject data, Type type)
        {
            // A C# null means the field was not there at all, unlike a JSON null, which gives the
            // default just below.
            if (data == null)
            {
                throw new JSerializerException("No data to read a " + type.Name + " from.");
            }
            if (data.IsNull())
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(data.GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            // Leaves go straight to JObject.GetValue, which does the conversions between kinds.
            if (type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(decimal))
            {
                return data.GetValue(type);
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, data.Children.Count);
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Deserialize(data.Children[i], elementType), i);
                }
                return array;
            }
            // Needs a generic list type with a parameterless constructor, such as List<T>; its
            // first type argument is taken as the element type.
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JObject item in data.Children)
                {
                    list.Add(Deserialize(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                throw new JSerializerException("Can't create a " + type.Name + " from data.");
            }
            // A struct is boxed here and its fields are set on that same box, which is then
            // returned, so Vector3 and Quaternion fill correctly; classes need a parameterless
            // constructor.
            object instance = Activator.CreateInstance(type);
            DeserializeFields(data, instance);
            return instance;
        }

        private static void DeserializeFields(JObject data, object target)
        {
            if (!data.IsObject)
            {
                throw new JSerializerException("Expected fields to load into " + target.GetType().Name + ".");
            }
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                JObject fieldData = data.GetField(field.Name);
                // Fields absent from the data keep their current value, so data without newer
                // fields still loads; a field saved as JSON null is reset to its default.
                if (fieldData != null)
                {
                    field.SetValue(target, Deserialize(fieldData, field.FieldType));
                }
            }
        }

        private static IComponentSerializer GetComponentSerializer(Type type)
        {
            // Walks from the exact type up through its base classes, and the first registered
            // ancestor wins.
            for (Type current = type; current != null; current = current.BaseType)
            {
                if (_componentSerializers.TryGetValue(current, out IComponentSerializer serializer))
                {
                    return serializer;
                }
            }
            throw new JSerializerException("Can't serialize a " + type.Name + ".");
        }

        // A missing field means the data belongs to something else (a Rigidbody's data given to a
        // Transform, say), which callers catch to try another reading.
        private static T Read<T>(JObject data, string name)
        {
            JObject field = data.GetField(name);
            if (field == null)
            {
                throw new JSerializerException("Missing field [" + name + "].");
            }
            return Deserialize<T>(field);
        }

        private sealed class TransformSerializer : IComponentSerializer
        {
            public JObject Serialize(Component component)
            {
                var transform = (Transform)component;
                var data = new JObject();
                data.AddField("localPosition", JSerializer.Serialize(transform.localPosition));
                data.AddField("localRotation", JSerializer.Serialize(transform.localRotation));
                data.AddField("localScale", JSerializer.Serialize(transform.localScale));
                return data;
            }

            public void Deserialize(JObject data, Component instance)
            {
                var transform = (Transform)instance;
                // Position and rotation are both read before either is assigned, so a missing one
                // throws with the transform untouched; scale is optional.
                Vector3 position = Read<Vector3>(data, "localPosition");
                Quaternion rotation = Read<Quaternion>(data, "localRotation");
                transform.localPosition = position;
                transform.localRotation = rotation;
                if (data.GetField("localScale") != null)
                {
                    transform.localScale = Read<Vector3>(data, "localScale");
                }
            }
        }

        private sealed class RigidbodySerializer : IComponentSerializer
        {
            public JObject Serialize(Component component)
            {
                var rigidbody = (Rigidbody)component;
                var data = new JObject();
                data.AddField("position", JSerializer.Serialize(rigidbody.position));
                data.AddField("rotation", JSerializer.Serialize(rigidbody.rotation));
                data.AddField("velocity", JSerializer.Serialize(rigidbody.velocity));
                data.AddField("angularVelocity", JSerializer.Serialize(rigidbody.angularVelocity));
                data.AddField("isKinematic", rigidbody.isKinematic);
                data.AddField("useGravity", rigidbody.useGravity);
                return data;
            }

            public void Deserialize(JObject data, Component instance)
            {
                var rigidbody = (Rigidbody)instance;
                // The velocities are read first, so a missing one throws before anything changes,
                // and they are applied last, after the kinematic flag and the pose.
                Vector3 velocity = Read<Vector3>(data, "velocity");
                Vector3 angularVelocity = Read<Vector3>(data, "angularVelocity");
                rigidbody.isKinematic = Read<bool>(data, "isKinematic");
                rigidbody.useGravity = Read<bool>(data, "useGravity");
                rigidbody.position = Read<Vector3>(data, "position");
                rigidbody.rotation = Read<Quaternion>(data, "rotation");
                rigidbody.velocity = velocity;
                rigidbody.angularVelocity = angularVelocity;
            }
        }

        private sealed class SphereColliderSerializer : IComponentSerializer
        {
            public JObject Serialize(Component component)
            {
                var collider = (SphereCollider)component;
                var data = new JObject();
                data.AddField("center", JSerializer.Serialize(collider.center));
                data.AddField("radius", collider.radius);
                data.AddField("isTrigger", collider.isTrigger);
                data.AddField("enabled", collider.enabled);
                return data;
            }

            public void Deserialize(JObject data, Component instance)
            {
                var collider = (SphereCollider)instance;
                // Center is read before radius is assigned, so a missing center throws before the
                // collider changes.
                Vector3 center = Read<Vector3>(data, "center");
                collider.radius = Read<float>(data, "radius");
                collider.center = center;
                collider.isTrigger = Read<bool>(data, "isTrigger");
                collider.enabled = Read<bool>(data, "enabled");
            }
        }
    }
}
