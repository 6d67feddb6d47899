// Stand-in for LitJson's JsonMapper: JSON text to JsonData or typed objects (parsing handed to System.Text.Json) and objects back to JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    public class JsonException : Exception
    {
        public JsonException(string message) : base(message) { }
        public JsonException(string message, Exception inner) : base(message, inner) { }
    }

    public static class JsonMapper
    {
        private static readonly JsonDocumentOptions options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        public static JsonData ToObject(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, options))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (System.Text.Json.JsonException e)
            {
                throw new JsonException("Invalid JSON text: " + e.Message, e);
            }
        }

        public static T ToObject<T>(string json) => (T)ToType(ToObject(json), typeof(T));

        public static string ToJson(object obj)
        {
            StringBuilder sb = new StringBuilder();
            WriteValue(sb, obj, 0);
            return sb.ToString();
        }

        private static JsonData Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonData obj = new JsonData();
                    obj.SetJsonType(JsonType.Object);
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Convert(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    JsonData arr = new JsonData();
                    arr.SetJsonType(JsonType.Array);
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(Convert(item));
                    return arr;
                case JsonValueKind.String: return new JsonData(e.GetString());
                case JsonValueKind.True: return new JsonData(true);
                case JsonValueKind.False: return new JsonData(false);
                case JsonValueKind.Number:
                    string raw = e.GetRawText();
                    bool integral = raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0;
                    if (integral && e.TryGetInt32(out int i)) return new JsonData(i);
                    if (integral && e.TryGetInt64(out long l)) return new JsonData(l);
                    return new JsonData(e.GetDouble());
                default: return null;
            }
        }

        private static object ToType(JsonData data, Type t)
        {
            if (data == null)
            {
                if (t.IsValueType && Nullable.GetUnderlyingType(t) == null) throw new JsonException("Can't assign null to an instance of type " + t);
                return null;
            }
            if (t == typeof(JsonData)) return data;
            if (t == typeof(object)) return data.IsObject || data.IsArray ? data : data.Value;
            Type under = Nullable.GetUnderlyingType(t);
            if (under != null) t = under;

            if (data.IsArray)
            {
                if (t.IsArray)
                {
                    Type et = t.GetElementType();
                    Array a = Array.CreateInstance(et, data.Count);
                    for (int i = 0; i < data.Count; i++) a.SetValue(ToType(data[i], et), i);
                    return a;
                }
                Type itemType = ListItemType(t);
                if (itemType == null) throw new JsonException("Type " + t + " can't act as an array");
                IList list = (IList)Activator.CreateInstance(t);
                for (int i = 0; i < data.Count; i++) list.Add(ToType(data[i], itemType));
                return list;
            }

            if (data.IsObject)
            {
                object inst = Create(t);
                if (inst is IDictionary dict)
                {
                    Type vt = t.IsGenericType ? t.GetGenericArguments()[1] : typeof(object);
                    foreach (string key in data.Keys) dict[key] = ToType(data[key], vt);
                    return inst;
                }
                foreach (string key in data.Keys)
                {
                    FieldInfo f = t.GetField(key, BindingFlags.Public | BindingFlags.Instance);
                    if (f != null) { f.SetValue(inst, ToType(data[key], f.FieldType)); continue; }
                    PropertyInfo p = t.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
                    if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) p.SetValue(inst, ToType(data[key], p.PropertyType));
                }
                return inst;
            }

            object value = data.Value;
            if (t.IsInstanceOfType(value)) return value;
            if (t.IsEnum && !(value is string)) return Enum.ToObject(t, value);
            // A JSON string reaching a char or DateTime target throws here, whereas LitJson's
            // built-in importers turn a string into a char or a DateTime.
            if (value is string && t != typeof(string) || !(value is string) && t == typeof(string) || value is bool != (t == typeof(bool)))
                throw new JsonException("Can't assign value '" + value + "' (type " + value.GetType() + ") to type " + t);
            try
            {
                // Any other number-to-number pair goes through Convert.ChangeType here, so 1.5
                // into an int becomes 2 by round-half-to-even and 300 into a byte becomes a
                // JsonException; LitJson converts only through its fixed importer table and throws
                // for a double sent to an int.
                return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is OverflowException)
            {
                throw new JsonException("Can't assign value '" + value + "' to type " + t, e);
            }
        }

        private static Type ListItemType(Type t)
        {
            if (!typeof(IList).IsAssignableFrom(t)) return null;
            foreach (Type i in t.GetInterfaces())
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)) return i.GetGenericArguments()[0];
            return typeof(object);
        }

        private static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
            // A type with no parameterless constructor is created here without running any
            // constructor or field initializer, so its fields start at zero or null; LitJson calls
            // Activator.CreateInstance and fails for such a type.
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        private static void WriteValue(StringBuilder sb, object obj, int depth)
        {
            if (depth > 100) throw new JsonException("Max allowed object depth reached while trying to export from type " + obj.GetType());
            switch (obj)
            {
                case null: sb.Append("null"); return;
                case JsonData jd: JsonData.Write(sb, jd); return;
                case string s: JsonData.WriteString(sb, s); return;
                case char c: JsonData.WriteString(sb, c.ToString()); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case double d: JsonData.WriteDouble(sb, d); return;
                case float f: JsonData.WriteDouble(sb, f); return;
                case decimal m: sb.Append(m.ToString(CultureInfo.InvariantCulture)); return;
                case Enum en: sb.Append(System.Convert.ToInt64(en, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return;
                case IConvertible conv when obj.GetType().IsPrimitive: sb.Append(conv.ToString(CultureInfo.InvariantCulture)); return;
                case DateTime dt: JsonData.WriteString(sb, dt.ToString("s", CultureInfo.InvariantCulture)); return;
                case IDictionary dict:
                    sb.Append('{');
                    bool firstKey = true;
                    foreach (DictionaryEntry entry in dict)
                    {
                        if (!firstKey) sb.Append(',');
                        firstKey = false;
                        JsonData.WriteString(sb, System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        sb.Append(':');
                        WriteValue(sb, entry.Value, depth + 1);
                    }
                    sb.Append('}');
                    return;
                case IEnumerable items:
                    sb.Append('[');
                    bool firstItem = true;
                    foreach (object item in items)
                    {
                        if (!firstItem) sb.Append(',');
                        firstItem = false;
                        WriteValue(sb, item, depth + 1);
                    }
                    sb.Append(']');
                    return;
            }
            Type t = obj.GetType();
            sb.Append('{');
            bool first = true;
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                WriteMember(sb, ref first, p.Name, p.GetValue(obj), depth);
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                WriteMember(sb, ref first, f.Name, f.GetValue(obj), depth);
            sb.Append('}');
        }

        private static void WriteMember(StringBuilder sb, ref bool first, string name, object value, int depth)
        {
            if (!first) sb.Append(',');
            first = false;
            JsonData.WriteString(sb, name);
            sb.Append(':');
            WriteValue(sb, value, depth + 1);
        }
    }
}
