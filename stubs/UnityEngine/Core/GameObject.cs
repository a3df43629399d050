// Engine stand-in (UnityEngine): GameObject, a named node holding components (the first is always its
// Transform), with active state, tag, layer, scene, component queries, messages and finding.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed partial class GameObject
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;
        internal bool _isAsset;
        internal SceneData _scene;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            _scene = SceneManager.ActiveSceneData;
            Loop.Register(this, false);
            foreach (var t in components) AddComponent(t);
        }

        // An unregistered object (asset template or clone under construction).
        internal GameObject(string name, bool asset, Type transformType = null)
        {
            this.name = name;
            _isAsset = asset;
            var t = (Transform)Cloner.NewInstance(transformType ?? typeof(Transform));
            t._go = this;
            _components.Add(t);
        }

        public GameObject gameObject => this;
        public Transform transform => _components.Count > 0 ? (Transform)_components[0] : null;
        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity's layer setter accepts only 0
        /// to 31 and logs an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string is kept as the tag here, and null or empty becomes "Untagged";
        /// Unity throws a UnityException when the tag is not defined in the tag manager.
        /// </summary>
        public string tag { get => _tag; set => _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => _tag == tag;
        public bool activeSelf => _active;
        public bool activeInHierarchy => !_isAsset && !_destroyed && ActiveChain;
        internal bool ActiveChain => _active && (transform._parent == null || transform._parent._go.ActiveChain);
        public Scene scene => new Scene(transform.root._go._scene);

        public void SetActive(bool value)
        {
            // A destroyed object is skipped silently here, where Unity throws a
            // MissingReferenceException.
            if (_active == value || _destroyed) return;
            _active = value;
            Loop.Refresh(this);
            if (value && !_isAsset) EngineHooks.Activated(this);
        }

        [ThreadStatic] static HashSet<Type> s_adding;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // Returns null silently for a destroyed object, unlike Unity, which throws a
            // MissingReferenceException.
            if (_destroyed) return null;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a concrete Component type.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            // Types that require each other are added once each.
            s_adding ??= new HashSet<Type>();
            s_adding.Add(type);
            try
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && !req.IsAbstract && !s_adding.Contains(req) && GetComponent(req) == null) AddComponent(req);
            }
            finally { s_adding.Remove(type); }
            // No DisallowMultipleComponent check is made here, so a second instance of such a type
            // is added; Unity logs an error and does not add it.
            var c = (Component)Cloner.NewInstance(type);
            Cloner.FillSerializedDefaults(c, 0);
            c._go = this;
            _components.Add(c);
            if (!_isAsset)
            {
                Loop.RegisterComponent(c);
                Loop.Refresh(this, false);
            }
            return c;
        }

        Component ReplaceTransform(Type type)
        {
            Transform old = transform;
            if (old.GetType() == type) return old;
            var t = (Transform)Cloner.NewInstance(type);
            t._go = this;
            t._lp = old._lp; t._lr = old._lr; t._ls = old._ls;
            t._parent = old._parent;
            if (t._parent != null) t._parent._children[t._parent._children.IndexOf(old)] = t;
            t._children.AddRange(old._children);
            foreach (var ch in t._children) ch._parent = t;
            _components[0] = t;
            old._destroyed = true;
            if (!_isAsset) { EngineHooks.ComponentRemoved(old); EngineHooks.ComponentAdded(t); }
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (c is T r) return r;
            return default;
        }
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => _components.Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Below(includeInactive).SelectMany(g => g._components).OfType<T>().FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Below(includeInactive).SelectMany(g => g._components).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Below(includeInactive).SelectMany(g => g._components).OfType<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Below(includeInactive).SelectMany(g => g._components).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>() => Above().SelectMany(g => g._components).OfType<T>().FirstOrDefault();

        // Depth first, self included; inactive branches are skipped unless asked for.
        internal IEnumerable<GameObject> Below(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) yield break;
            yield return this;
            foreach (var ch in transform._children.ToArray())
                foreach (var g in ch._go.Below(includeInactive)) yield return g;
        }

        IEnumerable<GameObject> Above()
        {
            for (var t = transform; t != null; t = t._parent)
                if (t._go.ActiveChain) yield return t._go;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            if (!SendMessageInternal(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls the method on every script of this object (disabled ones too); false if none has it.
        // Physics uses it for trigger and collision messages.
        internal bool SendMessageInternal(string methodName, object value)
        {
            bool any = false;
            foreach (var c in _components.ToArray())
                if (c is MonoBehaviour b && !b._destroyed) any |= Loop.Send(b, methodName, value, true);
            return any;
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var go in Loop.SceneObjects.ToArray())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                int i = path.Length - 2;
                for (; i >= 0 && path[i].Length > 0; i--)
                {
                    t = t._parent;
                    if (t == null || t.name != path[i]) break;
                }
                if (i >= 0 && path[i].Length > 0) continue;
                if (rooted && t._parent != null) continue;
                return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        /// <summary>
        /// A tag that is not defined simply matches nothing in this stub, unlike Unity, which
        /// throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Loop.SceneObjects.Where(g => g.activeInHierarchy && g._tag == tag).ToArray();
    }
}
