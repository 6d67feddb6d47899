// Stand-in for Unity's PlayerPrefs: typed keys kept in a JSON file under Host.DataPath, loaded on first use, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string[]> sValues;
        private static string sFile;
        private static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string FilePath => Path.Combine(Host.DataPath, "PlayerPrefs.json");

        public static void SetInt(string key, int value) => Put(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Put(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Put(key, "string", value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "int");
            return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, "float");
            return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, "string") ?? defaultValue;

        public static bool HasKey(string key)
        {
            lock (typeof(PlayerPrefs)) return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (typeof(PlayerPrefs))
            {
                if (Values().Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (typeof(PlayerPrefs))
            {
                Values().Clear();
                Write();
            }
        }

        /// <summary>
        /// Because Put and DeleteKey already write the file, Save only rewrites it here, while in
        /// Unity it is what flushes pending changes to disk.
        /// </summary>
        public static void Save()
        {
            lock (typeof(PlayerPrefs))
            {
                Values();
                Write();
            }
        }

        private static string Get(string key, string type)
        {
            lock (typeof(PlayerPrefs))
            {
                return key != null && Values().TryGetValue(key, out string[] entry) && entry[0] == type ? entry[1] : null;
            }
        }

        /// <summary>
        /// Every Set writes the whole file at once, whereas Unity keeps changes in memory until
        /// Save or application quit.
        /// </summary>
        private static void Put(string key, string type, string value)
        {
            lock (typeof(PlayerPrefs))
            {
                Values()[key] = new[] { type, value };
                Write();
            }
        }

        /// <summary>
        /// The cache is reloaded whenever Host.DataPath points to a different file, which Unity has
        /// no counterpart for.
        /// </summary>
        private static Dictionary<string, string[]> Values()
        {
            string file = FilePath;
            if (sValues == null || sFile != file)
            {
                sFile = file;
                sValues = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) ?? new Dictionary<string, string[]>()
                    : new Dictionary<string, string[]>();
            }
            return sValues;
        }

        private static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(sFile));
            string temp = sFile + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(sValues, sJson));
            File.Move(temp, sFile, true);
        }
    }
}
