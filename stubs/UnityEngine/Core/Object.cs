// Stand-in for Unity's Object: name, instance id, Unity null semantics, Instantiate (deep copy of a hierarchy), Destroy and the object finders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int s_nextId;
        int m_id = ++s_nextId;
        string m_name = "";
        internal bool m_destroyed;
        internal bool m_dontDestroyOnLoad;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_name;
        internal virtual void SetName(string value) => m_name = value ?? "";

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_id;

        public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public override int GetHashCode() => m_id;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;

        internal static bool IsNull(Object o) => o is null || o.m_destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static Object Instantiate(Object original) => Clone(original, null, true, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
        }

        public static void DestroyObject(Object obj) => Destroy(obj, 0f);
        public static void DestroyObject(Object obj, float t) => Destroy(obj, t);

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // The allowDestroyingAssets argument is ignored in this stub, so an asset is destroyed
            // like any other object, whereas Unity refuses to destroy an asset unless this
            // argument is true.
            if (!IsNull(obj)) obj.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // The flag is set on the object passed in, even when it is a component or a child
            // object, whereas Unity applies DontDestroyOnLoad to the root GameObject and only
            // works for root objects or components on them.
            if (!IsNull(target)) target.m_dontDestroyOnLoad = true;
        }

        internal virtual void DestroyNow() => m_destroyed = true;

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindAll(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type) => new List<Object>(FindAll(type)).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject root in Host.s_roots.ToArray())
                foreach (GameObject go in root.Walk(false))
                {
                    if (type.IsInstanceOfType(go)) yield return go;
                    foreach (Component c in go.m_components.ToArray())
                        if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
                }
        }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An object that is neither a GameObject nor a component gets a shallow memberwise
                // copy here, so its reference fields, lists and arrays stay shared with the
                // original, whereas Unity copies such objects through serialization.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_id = ++s_nextId;
                copy.m_name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, map);
            foreach (object o in map.Values)
                if (o is Component c && !(o is Transform)) Fields.Remap(c, map);
            root.name = source.name + "(Clone)";
            Transform t = root.transform, st = source.transform;
            t.SetParent(parent, false);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (worldStays)
            {
                t.position = st.position;
                t.rotation = st.rotation;
            }
            root.m_activeSelf = source.m_activeSelf;
            GameObject.UpdateLive(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.m_activeSelf = false;
            go.m_live = false;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            Transform t = go.transform, st = src.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in src.m_components.ToArray())
            {
                if (c is Transform || c.m_destroyed) continue;
                Component copy = Component.Create(c.GetType(), go);
                Fields.Copy(c, copy);
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                map[c] = copy;
            }
            foreach (Transform child in st.m_children.ToArray())
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
                cc.m_activeSelf = child.gameObject.m_activeSelf;
            }
            return go;
        }
    }

    static partial class Fields
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        static bool IsCore(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);

        internal static FieldInfo[] Of(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return s_fields[type] = list.ToArray();
        }

        internal static void Copy(Component from, Component to)
        {
            // Fields declared in this assembly or in the one named Plugins are copied whether or
            // not they would be serialized, whereas Unity copies only serialized fields when it
            // instantiates a component.
            foreach (FieldInfo f in Of(from.GetType()))
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && (FromStandIn(f.DeclaringType)
                    || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && SerializedType(f.FieldType))))
                    f.SetValue(to, f.GetValue(from));
        }

        static bool SerializedType(Type t) =>
            t.IsValueType || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t)
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || SerializableClass(t);

        static bool SerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true;

        internal static void Remap(Component c, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Of(c.GetType()))
            {
                // Value-type fields are skipped, so an Object reference inside a serialized struct
                // still points into the original hierarchy, whereas Unity remaps references held
                // in serialized structs to the cloned objects as well.
                if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                object v = f.GetValue(c);
                if (v == null) continue;
                object n = CopyValue(v, map);
                if (!ReferenceEquals(n, v)) f.SetValue(c, n);
            }
        }

        static object RemapOne(object v, Dictionary<object, object> map) =>
            v is Object && map.TryGetValue(v, out object r) ? r : v;

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is Object) return RemapOne(v, map);
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                // Array elements are only remapped, so serializable-class elements of a cloned
                // array stay shared with the original, whereas Unity gives the clone its own
                // copies of them.
                if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapOne(copy.GetValue(i), map), i);
                return copy;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(e != null && SerializableClass(e.GetType()) ? CopySerializable(e, map) : RemapOne(e, map));
                return list;
            }
            return SerializableClass(t) ? CopySerializable(v, map) : v;
        }

        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object CopySerializable(object e, Dictionary<object, object> map)
        {
            // The copy goes only one level deep, so a nested serializable class, list or array
            // inside this instance stays shared with the original, whereas Unity deep-copies
            // serialized data.
            object copy = s_memberwiseClone.Invoke(e, null);
            foreach (FieldInfo f in e.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(copy, RemapOne(f.GetValue(copy), map));
            return copy;
        }

        static readonly List<Type> s_chain = new List<Type>();

        static bool FromStandIn(Type t) => t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";

        static bool Serialized(FieldInfo f) =>
            !FromStandIn(f.DeclaringType) && !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
            && (!f.IsDefined(typeof(HideInInspector), true) || Resources.Entry(f.DeclaringType.Name + "." + f.Name) != null);

        internal static void FillSerialized(MonoBehaviour mb)
        {
            if (s_chain.Count >= 3) return;
            var made = new List<GameObject>();
            s_chain.Add(mb.GetType());
            try
            {
                FillFields(mb, mb.transform, made, 0);
                foreach (GameObject child in made)
                {
                    child.SetActive(true);
                    if (!child.m_live) GameObject.FillAsleep(child);
                }
            }
            finally
            {
                s_chain.RemoveAt(s_chain.Count - 1);
            }
        }

        static void FillFields(object target, Transform owner, List<GameObject> made, int depth)
        {
            foreach (FieldInfo f in Of(target.GetType()))
            {
                if (!Serialized(f)) continue;
                Type ft = f.FieldType;
                object current = f.GetValue(target);
                System.Text.Json.JsonElement? entry = Resources.Entry(f.DeclaringType.Name + "." + f.Name);
                if ((current == null || (current is IList empty && empty.Count == 0)) && entry != null
                    && entry.Value.ValueKind == System.Text.Json.JsonValueKind.Array && (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))))
                {
                    f.SetValue(target, Items(f, entry.Value, owner, made));
                    continue;
                }
                if (current != null || (entry != null && entry.Value.ValueKind == System.Text.Json.JsonValueKind.Null)) continue;
                // When there is no entry, an empty MonoBehaviour-typed field whose type comes from
                // outside this assembly is filled with the first matching component on an active
                // scene root, whereas Unity leaves an unassigned reference null.
                if (entry == null && !FromStandIn(ft) && typeof(MonoBehaviour).IsAssignableFrom(ft) && SceneManager(ft) is Component manager)
                {
                    f.SetValue(target, manager);
                    continue;
                }
                if (entry != null && entry.Value.ValueKind == System.Text.Json.JsonValueKind.String && Ref(owner, entry.Value.GetString()) is Transform shared
                    && (ft == typeof(GameObject) || ft == typeof(Transform) || typeof(Component).IsAssignableFrom(ft)))
                {
                    f.SetValue(target, ft == typeof(GameObject) ? shared.gameObject : ft == typeof(Transform) ? shared : (object)(shared.GetComponent(ft) ?? shared.gameObject.AddComponent(ft)));
                    continue;
                }
                if (ft == typeof(string)) f.SetValue(target, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                else if (ft == typeof(GameObject) || ft == typeof(Transform)
                    || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters
                        && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour) && !s_chain.Contains(ft)))
                {
                    // Unity leaves an unassigned GameObject, Transform or component field null,
                    // whereas this stub creates a child GameObject named after the field under the
                    // owner and assigns that object, its transform or its component.
                    var child = new GameObject(f.Name);
                    child.m_activeSelf = false;
                    GameObject.UpdateLive(child);
                    child.transform.SetParent(owner, false);
                    Resources.Compose(child, f.DeclaringType.Name + "." + f.Name);
                    object value = ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : (object)(child.GetComponent(ft) ?? child.AddComponent(ft));
                    if (value != null) f.SetValue(target, value);
                    if (!Resources.Inactive(entry)) made.Add(child);
                }
                else if (ft.IsClass && depth < 2 && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft)
                    && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    // Nested serializable-class fields are created here only while depth is below
                    // 2, whereas Unity creates them down to its serialization depth limit of ten.
                    object value = Activator.CreateInstance(ft);
                    f.SetValue(target, value);
                    FillFields(value, owner, made, depth + 1);
                }
            }
        }
    }

    static partial class Fields
    {
        static Component SceneManager(Type type)
        {
            foreach (GameObject root in Host.s_roots.ToArray())
                if (root.activeInHierarchy && root.GetComponent(type) is Component found) return found;
            return null;
        }

        static Transform Ref(Transform owner, string path)
        {
            if (path.StartsWith("@")) return (Resources.Load(path.Substring(1), typeof(GameObject)) as GameObject)?.transform;
            if (path.StartsWith("/")) return GameObject.Find(path)?.transform;
            return At(owner, path);
        }

        static Transform At(Transform from, string path)
        {
            foreach (string part in path.Split('/'))
            {
                if (from == null) return null;
                if (part == "..") from = from.parent;
                else if (part.Length > 0 && part != ".") from = from.Find(part);
            }
            return from;
        }

        static object Items(FieldInfo f, System.Text.Json.JsonElement items, Transform owner, List<GameObject> made)
        {
            Type et = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
            var list = new List<object>();
            foreach (System.Text.Json.JsonElement item in items.EnumerateArray())
            {
                string name = f.Name + list.Count;
                if (item.ValueKind == System.Text.Json.JsonValueKind.Null) list.Add(null);
                else if (item.ValueKind == System.Text.Json.JsonValueKind.String && At(owner, item.GetString()) is Transform found)
                    list.Add(et == typeof(GameObject) ? found.gameObject : et == typeof(Transform) ? found : (object)found.GetComponent(et));
                else if (et == typeof(GameObject) || et == typeof(Transform) || typeof(Component).IsAssignableFrom(et))
                {
                    var child = new GameObject(name);
                    child.m_activeSelf = false;
                    GameObject.UpdateLive(child);
                    child.transform.SetParent(owner, false);
                    Resources.Compose(child, item);
                    list.Add(et == typeof(GameObject) ? child : et == typeof(Transform) ? child.transform : (object)(child.GetComponent(et) ?? (et.IsAbstract ? null : child.AddComponent(et))));
                    if (!Resources.Inactive(item)) made.Add(child);
                }
                else list.Add(typeof(Object).IsAssignableFrom(et) ? Resources.Load(name, et) : null);
            }
            IList value = f.FieldType.IsArray ? Array.CreateInstance(et, list.Count) : (IList)Activator.CreateInstance(f.FieldType);
            for (int i = 0; i < list.Count; i++)
            {
                if (f.FieldType.IsArray) value[i] = list[i];
                else value.Add(list[i]);
            }
            return value;
        }
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Named(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                        && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return s_methods[(type, name)] = list.ToArray();
        }

        internal static MethodInfo Parameterless(Type type, string name)
        {
            foreach (MethodInfo m in Named(type, name))
                if (m.GetParameters().Length == 0) return m;
            return null;
        }

        internal static object Call(MethodInfo m, object target, params object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Host.Report(e);
                return null;
            }
        }

        internal static bool Send(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            MethodInfo[] ms = Named(mb.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) zero ??= m;
                else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
            }
            if (hasValue && one != null) Call(one, mb, value);
            else if (zero != null) Call(zero, mb);
            else
                Console.Error.WriteLine("Failed to call function " + name + " of class " + mb.GetType().Name
                    + (hasValue ? ": the parameter does not match" : ": calling it with no parameters but the function requires 1."));
            return true;
        }
    }
}
