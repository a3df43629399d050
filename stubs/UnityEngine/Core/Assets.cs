// Engine stand-in (UnityEngine): Resources and AssetBundle over the stand-in's plain asset format (JSON).
// A bundle file is { "assets": { "<name>": <asset> } }; a resource file is one <asset>. An asset is a
// GameObject tree { "type": "GameObject", "name", "active", "tag", "layer", "position", "rotation" (euler),
// "scale", "components": [ { "type", "fields": { name: value } } ], "children": [ ... ] } or another
// Object type { "type": "Sprite", "name", "fields"? }. Field values: numbers, strings, bools, enum names,
// arrays (vectors, colours, lists), objects ([Serializable] values; a dictionary's keys are its property
// names), { "ref": "Path/To/Child", "component"?: "Type" } for a reference inside the same tree,
// { "asset": "bundle/name" } for an asset of another file, { "type", "fields"? } for a plain object in an interface or abstract field, and a name for a
// blank sprite, texture or clip. Loaded trees are templates: never active, Instantiate brings copies into the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Assets
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        internal static readonly Dictionary<string, WeakReference<Object>> ResourceCache = new Dictionary<string, WeakReference<Object>>();

        internal static Type FindType(string name)
        {
            lock (s_types)
            {
                if (s_types.TryGetValue(name, out var t)) return t;
                var all = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 0 : 1)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } });
                t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                if (t != null) s_types[name] = t;
                return t;
            }
        }

        internal static Object Build(JObject a, string name)
        {
            string type = (string)a["type"] ?? "GameObject";
            if (type == "GameObject")
            {
                var pending = new List<(object, JObject)>();
                var root = Node(a, null, name, pending);
                foreach (var (target, fields) in pending) Apply(target, fields, root);
                return root;
            }
            Type t = FindType(type);
            if (t == null || !typeof(Object).IsAssignableFrom(t)) { Debug.LogError("Unknown asset type '" + type + "'."); return null; }
            var o = (Object)Cloner.NewInstance(t);
            o.name = (string)a["name"] ?? name;
            if (a["fields"] is JObject f) Apply(o, f, null);
            return o;
        }

        static GameObject Node(JObject n, Transform parent, string name, List<(object, JObject)> pending)
        {
            var go = new GameObject((string)n["name"] ?? name ?? "GameObject", true)
            {
                _active = (bool?)n["active"] ?? true, tag = (string)n["tag"], layer = (int?)n["layer"] ?? 0,
            };
            var claimed = new HashSet<Component>();
            foreach (var c in n["components"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                Type t = FindType((string)c["type"]);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Unknown component type '" + c["type"] + "' on '" + go.name + "'."); continue; }
                var comp = go._components.FirstOrDefault(x => x.GetType() == t && !claimed.Contains(x)) ?? go.AddComponent(t);
                if (comp == null) continue;
                claimed.Add(comp);
                if (c["fields"] is JObject f) pending.Add((comp, f));
            }
            Transform tr = go.transform;
            if (n["position"] is JArray p) tr._lp = (Vector3)Convert(p, typeof(Vector3), null);
            if (n["rotation"] is JArray r) tr._lr = Quaternion.Euler((Vector3)Convert(r, typeof(Vector3), null));
            if (n["scale"] is JArray s) tr._ls = (Vector3)Convert(s, typeof(Vector3), null);
            if (parent != null) { tr._parent = parent; parent._children.Add(tr); }
            foreach (var ch in n["children"]?.Children<JObject>() ?? Enumerable.Empty<JObject>()) Node(ch, tr, null, pending);
            return go;
        }

        static void Apply(object target, JObject fields, GameObject root)
        {
            foreach (var prop in fields.Properties())
            {
                MemberInfo m = null;
                for (var t = target.GetType(); m == null && t != null; t = t.BaseType)
                {
                    const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    m = (MemberInfo)t.GetField(prop.Name, all) ?? t.GetProperties(all).FirstOrDefault(x => x.Name == prop.Name && x.CanWrite && x.GetIndexParameters().Length == 0);
                }
                try
                {
                    if (m is FieldInfo f) f.SetValue(target, Convert(prop.Value, f.FieldType, root));
                    else if (m is PropertyInfo pi) pi.SetValue(target, Convert(prop.Value, pi.PropertyType, root));
                    else Debug.LogWarning("No field or property '" + prop.Name + "' on " + target.GetType().Name + ".");
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    Debug.LogError("Cannot set " + target.GetType().Name + "." + prop.Name + ": " + (e.InnerException ?? e).Message);
                }
            }
        }

        static object Convert(JToken v, Type t, GameObject root)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (v == null || v.Type == JTokenType.Null) return null;
            if (v is JObject o && o["ref"] != null) return Ref(o, t, root);
            if (v is JObject ao && ao["asset"] != null) return AssetRef((string)ao["asset"], t);
            if (t.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (long)v);
            if (t == typeof(string) || t.IsPrimitive || t == typeof(decimal)) return v.ToObject(t);
            if (v.Type == JTokenType.String && typeof(Object).IsAssignableFrom(t)) return Placeholder((string)v, t);
            if (v is JArray arr)
            {
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(t.GetElementType(), arr.Count);
                    for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], t.GetElementType(), root), i);
                    return a;
                }
                if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
                {
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var e in arr) l.Add(Convert(e, t.GetGenericArguments()[0], root));
                    return l;
                }
                if (t == typeof(Quaternion) && arr.Count == 3) return Quaternion.Euler((float)arr[0], (float)arr[1], (float)arr[2]);
                var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == arr.Count && c.GetParameters().All(p => p.ParameterType.IsPrimitive));
                if (ctor != null) return ctor.Invoke(ctor.GetParameters().Select((p, i) => arr[i].ToObject(p.ParameterType)).ToArray());
            }
            if (v is JObject po && (t.IsInterface || t.IsAbstract) && po["type"] != null && FindType((string)po["type"]) is Type pt && t.IsAssignableFrom(pt))
            {
                var inst = Cloner.NewInstance(pt);
                if (po["fields"] is JObject pf) Apply(inst, pf, root);
                return inst;
            }
            if (v is JObject dict && t.IsGenericType && typeof(IDictionary).IsAssignableFrom(t))
            {
                var d = (IDictionary)Activator.CreateInstance(t);
                foreach (var p in dict.Properties()) d[Convert(new JValue(p.Name), t.GetGenericArguments()[0], root)] = Convert(p.Value, t.GetGenericArguments()[1], root);
                return d;
            }
            if (v is JObject obj && !typeof(Object).IsAssignableFrom(t))
            {
                var inst = Cloner.NewInstance(t);
                Apply(inst, obj, root);
                return inst;
            }
            if (v is JValue val)
            {
                var imp = t.GetMethods(BindingFlags.Static | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType.IsPrimitive);
                if (imp != null) return imp.Invoke(null, new[] { val.ToObject(imp.GetParameters()[0].ParameterType) });
            }
            return v.ToObject(t);
        }

        static object Ref(JObject o, Type t, GameObject root)
        {
            string path = (string)o["ref"];
            Transform tr = root == null ? null : path.Length == 0 ? root.transform : root.transform.Find(path);
            if (tr == null) { Debug.LogError("Reference '" + path + "' not found in '" + root?.name + "'."); return null; }
            Type ct = o["component"] != null ? FindType((string)o["component"]) : typeof(Component).IsAssignableFrom(t) || t.IsInterface ? t : null;
            if (ct != null) return tr._go.GetComponent(ct);
            return t == typeof(Transform) ? tr : tr._go;
        }

        // { "asset": "<bundle file under Resources>/<asset name>" }: an asset of another file, as a scene
        // names a prefab. A bundle already loaded is used as it is.
        static object AssetRef(string path, Type t)
        {
            string full = Path.GetFullPath(Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path)));
            if (!AssetBundle.s_loaded.TryGetValue(full, out var bundle)) bundle = AssetBundle.LoadFromFile(full);
            object asset = bundle != null ? As(bundle.LoadAsset(Path.GetFileName(path)), t) : null;
            if (asset == null) Debug.LogError("Asset '" + path + "' not found.");
            return asset;
        }

        // A loaded asset seen as the type asked for (a prefab asked for as one of its components).
        internal static Object As(Object asset, Type type)
        {
            if (asset == null || type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        // Art the data does not ship (sprites, textures, clips) loads as a blank placeholder.
        internal static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type != typeof(Sprite) && type != typeof(Texture2D) && type != typeof(AudioClip)) return null;
            var o = (Object)Cloner.NewInstance(type);
            o.name = Path.GetFileName(path);
            return o;
        }

        internal static JObject ReadJson(string file)
        {
            try { return JObject.Parse(File.ReadAllText(file)); }
            catch (Exception e) when (e is IOException || e is Newtonsoft.Json.JsonException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Cannot read asset file '" + file + "': " + e.Message);
                return null;
            }
        }

        internal static void Reset()
        {
            foreach (var b in AssetBundle.s_loaded.Values.ToArray()) b.Unload(true);
            foreach (var w in ResourceCache.Values) if (w.TryGetTarget(out var o)) Loop.DestroyNow(o);
            ResourceCache.Clear();
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path.Replace('\\', '/');
            if (!(Assets.ResourceCache.TryGetValue(key, out var w) && w.TryGetTarget(out var asset) && asset))
            {
                string file = Path.Combine(Application.dataPath, "Resources", key);
                if (!File.Exists(file)) file += ".json";
                asset = File.Exists(file) && Assets.ReadJson(file) is JObject j ? Assets.Build(j, Path.GetFileName(key)) : null;
                // A path with no file gives a blank Sprite, Texture2D or AudioClip here when one
                // of those types is asked for, while Unity's Resources.Load returns null for a
                // path it cannot find.
                asset ??= Assets.Placeholder(key, systemTypeInstance);
                if (asset != null) Assets.ResourceCache[key] = new WeakReference<Object>(asset);
            }
            return Assets.As(asset, systemTypeInstance);
        }

        // Forgets the loaded resources nothing holds any more.
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(() =>
        {
            // Unity's UnloadUnusedAssets frees assets nothing references. This one destroys
            // nothing: it only drops cache entries whose asset has already been collected or
            // destroyed, and it does so when the returned operation completes on a later frame.
            GC.Collect();
            foreach (var kv in Assets.ResourceCache.ToArray())
                if (!kv.Value.TryGetTarget(out var o) || !o) Assets.ResourceCache.Remove(kv.Key);
        });
    }

    public sealed class AssetBundle : Object
    {
        internal static readonly Dictionary<string, AssetBundle> s_loaded = new Dictionary<string, AssetBundle>();
        readonly Dictionary<string, Object> _built = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        JObject _assets;
        string _path;

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (s_loaded.ContainsKey(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            if (!File.Exists(full)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            if (!(Assets.ReadJson(full)?["assets"] is JObject assets)) return null;
            var b = new AssetBundle { _assets = assets, _path = full, name = Path.GetFileName(full) };
            s_loaded[full] = b;
            return b;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var r = new AssetBundleCreateRequest();
            r._work = () => r.assetBundle = LoadFromFile(path);
            return r;
        }

        public string[] GetAllAssetNames() => _assets.Properties().Select(p => p.Name).ToArray();

        string Key(string name) =>
            _assets.Properties().Select(p => p.Name).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            if (_destroyed) return null;
            string key = Key(name);
            if (key == null) return null;
            if (!_built.TryGetValue(key, out var o) && _assets[key] is JObject a)
                _built[key] = o = Assets.Build(a, Path.GetFileNameWithoutExtension(key));
            return Assets.As(o, type);
        }

        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => GetAllAssetNames().Select(n => LoadAsset(n, type)).Where(o => o != null).ToArray();

        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest();
            r._work = () => r.asset = LoadAsset(name, type);
            return r;
        }

        // Frees the bundle; with true, the assets loaded from it are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_loaded.Remove(_path);
            if (unloadAllLoadedObjects) foreach (var o in _built.Values) if (o) Loop.DestroyNow(o);
            _built.Clear();
            _destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest() { }
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest() { }
        public Object asset { get; internal set; }
    }
}
