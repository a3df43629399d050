// Engine stand-in (UnityEngine): what Instantiate copies. Scripts keep their serialized fields (public or
// [SerializeField], not readonly or [NonSerialized]); the stand-in's own components keep all their state
// but [NonSerialized] fields.
// Lists, arrays, dictionaries and [Serializable] objects are copied; references into the cloned tree are
// remapped to the clones; delegates (runtime listeners, events) are not copied, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            // No parameterless constructor: the one with fewest parameters, with default arguments.
            ConstructorInfo best = null;
            foreach (var c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
            if (best == null) return RuntimeHelpers.GetUninitializedObject(t);
            var ps = best.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            return best.Invoke(args);
        }

        // As the engine's serializer does for a new script: empty lists and arrays, and new [Serializable]
        // objects (UnityEvents and the like) where a serialized field is still null.
        internal static void FillSerializedDefaults(object o, int depth)
        {
            if (depth > 3 || o.GetType().Assembly == Engine) return;
            foreach (var f in FieldsOf(o.GetType()))
            {
                Type t = f.FieldType;
                // A null string field is left null here. Unity's serializer has no null strings
                // and gives a serialized string field an empty string.
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsValueType) continue;
                object v = null;
                if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (t != typeof(string) && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    v = Activator.CreateInstance(t);
                    FillSerializedDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject)) continue;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsNotSerialized) continue;
                        if (t.Assembly == Engine) list.Add(f);
                        else if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) list.Add(f);
                    }
                }
                return s_fields[type] = list.ToArray();
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in FieldsOf(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth, f.FieldType.IsInterface || f.FieldType.IsAbstract);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        // A plain object in an interface or abstract field is copied whole, as the inspector plugins'
        // serializers (Full Inspector, Odin) do.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool polymorphic = false)
        {
            // A null value stays null in the copy. Unity's serializer has no null for strings or
            // [Serializable] objects, so in Unity the clone would get an empty string or a new
            // instance instead.
            if (v == null || v is Delegate) return v == null ? null : Skip;
            if (v is Object o) return map != null && map.TryGetValue(o, out var c) ? c : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Type || depth > 10) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Elem(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) if (!(e is Delegate)) nl.Add(Elem(e, map, depth));
                return nl;
            }
            // Unity's serializer leaves dictionaries out. Here a dictionary whose type has a
            // public parameterless constructor is copied entry by entry.
            if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[Elem(e.Key, map, depth)] = Elem(e.Value, map, depth);
                return nd;
            }
            if (t.Assembly == Engine || t.IsSerializable || polymorphic)
            {
                var n = NewInstance(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Skip;
        }

        static object Elem(object e, Dictionary<Object, Object> map, int depth)
        {
            var c = CopyValue(e, map, depth + 1);
            return c == Skip ? e : c;
        }

        // Builds the copy of a tree (not registered, no messages); map gets original -> clone.
        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            var root = Build(src, null, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            return root;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            Transform st = src.transform;
            var go = new GameObject(src.name, false, st.GetType()) { _active = src._active, tag = src.tag, layer = src.layer };
            Transform t = go.transform;
            t._lp = st._lp; t._lr = st._lr; t._ls = st._ls;
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            map[src] = go;
            map[st] = t;
            pairs.Add((st, t));
            for (int i = 1; i < src._components.Count; i++)
            {
                var c = src._components[i];
                var n = (Component)NewInstance(c.GetType());
                n._go = go;
                go._components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in st._children) Build(ch._go, t, map, pairs);
            return go;
        }
    }
}
