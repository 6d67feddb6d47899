// Stand-in for Unity's Resources and AsyncOperation: Load gives a blank placeholder of the asked type, or a TextAsset from a data file the game ships.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : CustomYieldInstruction
    {
        public AsyncOperation(bool done) { isDone = done; }
        /// <summary>
        /// isDone is settable and progress only jumps from 0 to 1 here, whereas in Unity isDone is
        /// read-only and progress moves through intermediate values.
        /// </summary>
        public bool isDone { get; set; }
        public float progress => isDone ? 1f : 0f;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public override bool keepWaiting => !isDone;
    }

    public static class Resources
    {
        private static readonly string[] sTextExtensions = { "", ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        private static readonly string[] sImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
        private static string sCacheFolder;

        public static string DataFolder { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "data", "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>
        /// A path that matches no file still yields a blank object of most asked types, unlike
        /// Unity, which returns null for a missing asset.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || systemTypeInstance == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            if (sCacheFolder != DataFolder)
            {
                sCache.Clear();
                sCacheFolder = DataFolder;
            }
            string key = systemTypeInstance.FullName + "|" + path.ToLowerInvariant();
            if (sCache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object made = Make(path, systemTypeInstance);
            if (made != null) sCache[key] = made;
            else sCache.Remove(key);
            return made;
        }

        /// <summary>
        /// Returns an operation that is already done, and nothing is unloaded, while Unity performs
        /// this work asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(true);

        /// <summary>
        /// An empty body, whereas Unity releases the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        private static Object Make(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object))
            {
                string file = Find(path, sTextExtensions);
                return file != null ? new TextAsset(name, File.ReadAllBytes(file)) : Prefab(path, name);
            }
            if (type == typeof(TextAsset))
            {
                string file = Find(path, sTextExtensions);
                return file != null ? new TextAsset(name, File.ReadAllBytes(file)) : null;
            }
            if (type == typeof(GameObject)) return Prefab(path, name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                GameObject prefab = Prefab(path, name);
                // A component is added when the prefab lacks it, unlike Unity, which gives null.
                return prefab.GetComponent(type) ?? prefab.AddComponent(type);
            }
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                // Without a matching image file, the result is a blank 2 by 2 texture instead of
                // the null Unity gives.
                Texture2D texture = new Texture2D(2, 2);
                string file = Find(path, sImageExtensions);
                if (file != null) texture.LoadImage(File.ReadAllBytes(file));
                texture.name = name;
                return texture;
            }
            // A missing clip yields one second of silence (44100 mono samples at 44100 Hz) instead
            // of null.
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
            if (type == typeof(Shader)) return Shader.Find(name);
            if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
            if (type == typeof(Font)) return new Font(name);
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            Object other = (Object)Activator.CreateInstance(type);
            other.name = name;
            return other;
        }

        private static GameObject Prefab(string path, string name)
        {
            GameObject prefab = Host.CreateAsset(name);
            Compose(prefab, Entry(path) != null ? path : name);
            return prefab;
        }

        /// <summary>
        /// Prefab content comes from prefabs.json under DataFolder, listing scripts, children,
        /// active state and field values, instead of Unity's serialized asset files.
        /// </summary>
        internal static void Compose(GameObject go, string key)
        {
            System.Text.Json.JsonElement? content = Entry(key);
            if (content != null) Compose(go, content.Value);
        }

        private static System.Text.Json.JsonDocument sManifest;
        private static string sManifestStamp;

        internal static System.Text.Json.JsonElement? Entry(string key)
        {
            string manifest = Path.Combine(DataFolder, "prefabs.json");
            if (!File.Exists(manifest)) return null;
            // The manifest is reparsed only when its path or last write time changes.
            string stamp = manifest + File.GetLastWriteTimeUtc(manifest).Ticks;
            if (stamp != sManifestStamp)
            {
                sManifest = System.Text.Json.JsonDocument.Parse(File.ReadAllText(manifest));
                sManifestStamp = stamp;
            }
            return sManifest.RootElement.TryGetProperty(key, out System.Text.Json.JsonElement content) ? content : null;
        }

        internal static void Compose(GameObject go, System.Text.Json.JsonElement content)
        {
            if (content.ValueKind == System.Text.Json.JsonValueKind.String) return;
            System.Text.Json.JsonElement scripts = content;
            bool listOnly = content.ValueKind == System.Text.Json.JsonValueKind.Array;
            if (listOnly || content.TryGetProperty("scripts", out scripts))
            {
                foreach (System.Text.Json.JsonElement script in scripts.EnumerateArray())
                {
                    Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script.GetString())).FirstOrDefault(t => t != null);
                    if (type != null && go.GetComponent(type) == null) go.AddComponent(type);
                }
            }
            if (!listOnly && content.TryGetProperty("children", out System.Text.Json.JsonElement children))
            {
                foreach (System.Text.Json.JsonProperty child in children.EnumerateObject())
                {
                    Transform existing = go.transform.Find(child.Name);
                    GameObject made = existing != null ? existing.gameObject : new GameObject(child.Name);
                    made.transform.SetParent(go.transform, false);
                    Compose(made, child.Value);
                }
            }
            if (Inactive(content)) go.SetActive(false);
            if (!listOnly && content.TryGetProperty("values", out System.Text.Json.JsonElement values))
            {
                foreach (System.Text.Json.JsonProperty value in values.EnumerateObject())
                {
                    int dot = value.Name.LastIndexOf('.');
                    Component script = dot > 0 ? go.GetComponent(value.Name.Substring(0, dot)) : null;
                    System.Reflection.FieldInfo field = script == null ? null : script.GetType().GetField(value.Name.Substring(dot + 1));
                    if (field != null) field.SetValue(script, Value(go, field.FieldType, value.Value));
                    System.Reflection.PropertyInfo property = script == null || field != null ? null : script.GetType().GetProperty(value.Name.Substring(dot + 1));
                    if (property != null && property.CanWrite) property.SetValue(script, Value(go, property.PropertyType, value.Value));
                }
            }
        }

        internal static bool Inactive(System.Text.Json.JsonElement? content)
        {
            return content != null && content.Value.ValueKind == System.Text.Json.JsonValueKind.Object
                && content.Value.TryGetProperty("active", out System.Text.Json.JsonElement active) && active.ValueKind == System.Text.Json.JsonValueKind.False;
        }

        private static object Value(GameObject go, Type type, System.Text.Json.JsonElement value)
        {
            if (type == typeof(string)) return value.GetString();
            if (type == typeof(bool)) return value.GetBoolean();
            if (type.IsEnum) return Enum.Parse(type, value.GetString());
            if (type.IsPrimitive) return Convert.ChangeType(value.GetDouble(), type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (System.Text.Json.JsonElement item in value.ValueKind == System.Text.Json.JsonValueKind.Array ? value.EnumerateArray().ToArray() : new[] { value })
                    list.Add(Value(go, type.GetGenericArguments()[0], item));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type) && value.GetString().StartsWith("@")) return Load(value.GetString().Substring(1), type);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Transform at = go.transform;
                foreach (string part in value.GetString().Split('/'))
                    at = at == null || part == "." ? at : part == ".." ? at.parent : at.Find(part);
                return at == null ? null : type == typeof(GameObject) ? at.gameObject : type == typeof(Transform) ? (object)at : at.GetComponent(type);
            }
            string call = value.GetString();
            int dot = call.LastIndexOf('.');
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Component target = t.gameObject.GetComponent(call.Substring(0, dot));
                if (target != null) return Activator.CreateInstance(type, target, call.Substring(dot + 1));
            }
            return null;
        }

        private static string Find(string path, string[] extensions)
        {
            foreach (string extension in extensions)
            {
                string file = Path.Combine(DataFolder, path + extension);
                if (File.Exists(file)) return file;
            }
            string dir = DataFolder;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i], new[] { "" });
                if (dir == null) return null;
            }
            return Directory.Exists(dir) ? Match(Directory.GetFiles(dir), parts[parts.Length - 1], extensions) : null;
        }

        private static string Match(string[] entries, string name, string[] extensions)
        {
            foreach (string extension in extensions)
            {
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), name + extension, StringComparison.OrdinalIgnoreCase)) return entry;
                }
            }
            return null;
        }
    }
}
