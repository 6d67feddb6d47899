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

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(true);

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
                return prefab.GetComponent(type) ?? prefab.AddComponent(type);
            }
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                Texture2D texture = new Texture2D(2, 2);
                string file = Find(path, sImageExtensions);
                if (file != null) texture.LoadImage(File.ReadAllBytes(file));
                texture.name = name;
                return texture;
            }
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
            Compose(prefab, path);
            return prefab;
        }

        internal static void Compose(GameObject go, string key)
        {
            string manifest = Path.Combine(DataFolder, "prefabs.json");
            if (!File.Exists(manifest)) return;
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(manifest)))
                if (doc.RootElement.TryGetProperty(key, out System.Text.Json.JsonElement content)) Compose(go, content);
        }

        private static void Compose(GameObject go, System.Text.Json.JsonElement content)
        {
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
