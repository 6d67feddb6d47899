// Stand-in for Unity's GameObject: components, active state and life-cycle transitions, tag/layer, SendMessage and the static finders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_live;
        internal bool m_asset;
        readonly Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_asset = asset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (asset) Host.s_assets.Add(this);
            else Host.s_roots.Add(this);
            m_live = ComputeLive();
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
        /// in its tag manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return !m_destroyed;
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            m_activeSelf = value;
            UpdateLive(this);
        }

        internal bool m_dying;

        bool ComputeLive()
        {
            if (!m_activeSelf || m_destroyed || m_dying) return false;
            Transform p = m_transform.m_parent;
            return p == null ? !m_asset : p.m_gameObject.m_live;
        }

        internal static void UpdateLive(GameObject go) => UpdateLive(go, false);

        static void UpdateLive(GameObject go, bool filled)
        {
            bool live = go.ComputeLive();
            if (live == go.m_live) return;
            if (live && !filled) FillAsleep(go);
            go.m_live = live;
            foreach (Component c in go.m_components.ToArray())
            {
                if (go.m_live != live) break;
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    if (live) mb.BecomeLive();
                    else mb.BecomeDead();
                }
            }
            if (go.m_live != live) return;
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.m_parent == go.m_transform)
                {
                    if (live && !child.m_gameObject.m_activeSelf) FillAsleep(child.m_gameObject);
                    UpdateLive(child.m_gameObject, live);
                }
        }

        // Unity loads the serialized fields of a scene's or prefab's objects, inactive ones too, with it, before any of their Awakes
        internal static void FillAsleep(GameObject go)
        {
            Transform[] children = go.m_transform.m_children.ToArray();
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_awoken && !mb.m_destroyed) Fields.FillSerialized(mb);
            foreach (Transform child in children) FillAsleep(child.m_gameObject);
        }

        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (m_destroyed || (!includeInactive && !m_activeSelf)) yield break;
            yield return this;
            foreach (Transform child in m_transform.m_children.ToArray())
                foreach (GameObject go in child.m_gameObject.Walk(includeInactive))
                    yield return go;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// RequireComponent attributes on the added type are ignored here, while Unity's
        /// AddComponent also adds the components they require.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (m_destroyed || componentType == null) return null;
            if (componentType == typeof(Transform) || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Console.Error.WriteLine("AddComponent: cannot add a " + componentType.Name + " to " + name);
                return null;
            }
            Component c = Component.Create(componentType, this);
            if (c is MonoBehaviour mb && m_live) mb.BecomeLive();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
                if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (GameObject go in Walk(includeInactive))
            {
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            foreach (GameObject go in Walk(includeInactive))
            {
                Component found = go.GetComponent(type);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            foreach (GameObject go in Walk(includeInactive))
                foreach (Component c in go.m_components)
                    if (c is T t) result.Add(t);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            foreach (GameObject go in Walk(includeInactive))
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy) continue;
                T found = t.m_gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy) continue;
                Component found = t.m_gameObject.GetComponent(type);
                if (found != null) return found;
            }
            return null;
        }

        public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool any = false;
            foreach (GameObject go in Walk(false)) any |= go.Deliver(methodName, parameter, parameter != null);
            if (!any && options == SendMessageOptions.RequireReceiver) NoReceiver(methodName);
        }

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool any = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) any |= t.m_gameObject.Deliver(methodName, value, value != null);
            if (!any && options == SendMessageOptions.RequireReceiver) NoReceiver(methodName);
        }

        void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            if (m_destroyed || !activeInHierarchy) return;
            if (!Deliver(methodName, value, hasValue) && options == SendMessageOptions.RequireReceiver) NoReceiver(methodName);
        }

        bool Deliver(string methodName, object value, bool hasValue)
        {
            bool any = false;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed && Messages.Send(mb, methodName, value, hasValue)) any = true;
            return any;
        }

        void NoReceiver(string methodName) => Console.Error.WriteLine("SendMessage " + methodName + " has no receiver! (" + name + ")");

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in Host.s_roots.ToArray())
                foreach (GameObject go in root.Walk(false))
                {
                    if (rooted && go != root) break;
                    if (go.name != parts[0]) continue;
                    Transform t = go.m_transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                        t = t.ChildNamed(parts[i], false);
                    if (t != null) return t.m_gameObject;
                }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// With no match this gives null, as Unity does, but for a tag that is not defined Unity
        /// throws instead of returning null.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// For a tag that is not defined this returns an empty array, where Unity throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject root in Host.s_roots.ToArray())
                foreach (GameObject go in root.Walk(false))
                    if (go.tag == tag) list.Add(go);
            return list.ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_destroyed || m_dying) return;
            m_dying = true;
            UpdateLive(this);
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed)
                    mb.CallLife(mb.Life.OnDestroy);
            foreach (Transform child in m_transform.m_children.ToArray())
                child.m_gameObject.DestroyNow();
            foreach (Component c in m_components) c.m_destroyed = true;
            Transform p = m_transform.m_parent;
            if (p != null) p.m_children.Remove(m_transform);
            Host.s_roots.Remove(this);
            Host.s_assets.Remove(this);
            m_destroyed = true;
        }
    }
}
