// Stand-in for LitJson's JsonData: one JSON value (object with ordered keys, array, string, number or boolean).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }

    public class JsonData : IDictionary, IEquatable<JsonData>
    {
        private JsonType type;
        private OrderedDictionary<string, JsonData> inst_object;
        private List<JsonData> inst_array;
        private string inst_string;
        private int inst_int;
        private long inst_long;
        private double inst_double;
        private bool inst_boolean;

        public JsonData() { }
        public JsonData(bool boolean) { type = JsonType.Boolean; inst_boolean = boolean; }
        public JsonData(int number) { type = JsonType.Int; inst_int = number; }
        public JsonData(long number) { type = JsonType.Long; inst_long = number; }
        public JsonData(double number) { type = JsonType.Double; inst_double = number; }
        public JsonData(string str) { type = JsonType.String; inst_string = str; }

        public JsonData(object obj)
        {
            switch (obj)
            {
                case null: break;
                case bool b: type = JsonType.Boolean; inst_boolean = b; break;
                case int i: type = JsonType.Int; inst_int = i; break;
                case long l: type = JsonType.Long; inst_long = l; break;
                case double d: type = JsonType.Double; inst_double = d; break;
                case float f: type = JsonType.Double; inst_double = f; break;
                case string s: type = JsonType.String; inst_string = s; break;
                default: throw new ArgumentException("Unable to wrap the given object with JsonData");
            }
        }

        public bool IsArray => type == JsonType.Array;
        public bool IsObject => type == JsonType.Object;
        public bool IsString => type == JsonType.String;
        public bool IsInt => type == JsonType.Int;
        public bool IsLong => type == JsonType.Long;
        public bool IsDouble => type == JsonType.Double;
        public bool IsBoolean => type == JsonType.Boolean;

        public JsonType GetJsonType() => type;

        public void SetJsonType(JsonType newType)
        {
            if (type == newType) return;
            inst_object = newType == JsonType.Object ? new OrderedDictionary<string, JsonData>() : null;
            inst_array = newType == JsonType.Array ? new List<JsonData>() : null;
            inst_string = null;
            inst_int = 0; inst_long = 0; inst_double = 0; inst_boolean = false;
            type = newType;
        }

        public int Count => EnsureCollection().Count;

        public ICollection<string> Keys => EnsureDictionary().Keys;

        public JsonData this[string prop_name]
        {
            get => EnsureDictionary()[prop_name];
            set => EnsureDictionary()[prop_name] = value;
        }

        public JsonData this[int index]
        {
            get
            {
                EnsureCollection();
                return type == JsonType.Array ? inst_array[index] : inst_object.GetAt(index).Value;
            }
            set
            {
                EnsureCollection();
                if (type == JsonType.Array) inst_array[index] = value;
                else inst_object.SetAt(index, value);
            }
        }

        public int Add(object value)
        {
            List<JsonData> list = EnsureList();
            list.Add(ToJsonData(value));
            return list.Count - 1;
        }

        public bool Contains(object key) => key is string k && EnsureDictionary().ContainsKey(k);

        public bool ContainsKey(string key) => EnsureDictionary().ContainsKey(key);

        public void Clear()
        {
            if (type == JsonType.Object) inst_object.Clear();
            else if (type == JsonType.Array) inst_array.Clear();
        }

        public bool Equals(JsonData x)
        {
            if (x == null || x.type != type) return false;
            switch (type)
            {
                case JsonType.None: return true;
                case JsonType.Object: return ReferenceEquals(inst_object, x.inst_object);
                case JsonType.Array: return ReferenceEquals(inst_array, x.inst_array);
                case JsonType.String: return inst_string == x.inst_string;
                case JsonType.Int: return inst_int == x.inst_int;
                case JsonType.Long: return inst_long == x.inst_long;
                case JsonType.Double: return inst_double == x.inst_double;
                default: return inst_boolean == x.inst_boolean;
            }
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, this);
            return sb.ToString();
        }

        public override string ToString()
        {
            switch (type)
            {
                case JsonType.Object: return "JsonData object";
                case JsonType.Array: return "JsonData array";
                case JsonType.String: return inst_string;
                case JsonType.Int: return inst_int.ToString(CultureInfo.InvariantCulture);
                case JsonType.Long: return inst_long.ToString(CultureInfo.InvariantCulture);
                case JsonType.Double: return inst_double.ToString(CultureInfo.InvariantCulture);
                case JsonType.Boolean: return inst_boolean.ToString();
                default: return "Uninitialized JsonData";
            }
        }

        public static implicit operator JsonData(bool data) => new JsonData(data);
        public static implicit operator JsonData(int data) => new JsonData(data);
        public static implicit operator JsonData(long data) => new JsonData(data);
        public static implicit operator JsonData(double data) => new JsonData(data);
        public static implicit operator JsonData(string data) => new JsonData(data);

        public static explicit operator string(JsonData data)
        {
            if (data == null) return null;
            if (data.type != JsonType.String) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return data.inst_string;
        }

        public static explicit operator bool(JsonData data)
        {
            if (data == null || data.type != JsonType.Boolean) throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            return data.inst_boolean;
        }

        public static explicit operator int(JsonData data)
        {
            if (data == null || data.type != JsonType.Int) throw new InvalidCastException("Instance of JsonData doesn't hold an int");
            return data.inst_int;
        }

        public static explicit operator long(JsonData data)
        {
            if (data == null || (data.type != JsonType.Long && data.type != JsonType.Int)) throw new InvalidCastException("Instance of JsonData doesn't hold a long");
            return data.type == JsonType.Int ? data.inst_int : data.inst_long;
        }

        public static explicit operator double(JsonData data)
        {
            if (data == null || data.type != JsonType.Double) throw new InvalidCastException("Instance of JsonData doesn't hold a double");
            return data.inst_double;
        }

        public static explicit operator float(JsonData data)
        {
            if (data != null && data.type == JsonType.Double) return (float)data.inst_double;
            if (data != null && data.type == JsonType.Int) return data.inst_int;
            if (data != null && data.type == JsonType.Long) return data.inst_long;
            throw new InvalidCastException("Instance of JsonData doesn't hold a number");
        }

        internal object Value
        {
            get
            {
                switch (type)
                {
                    case JsonType.String: return inst_string;
                    case JsonType.Int: return inst_int;
                    case JsonType.Long: return inst_long;
                    case JsonType.Double: return inst_double;
                    case JsonType.Boolean: return inst_boolean;
                    default: return null;
                }
            }
        }

        internal static JsonData ToJsonData(object obj) => obj == null ? null : obj as JsonData ?? new JsonData(obj);

        private OrderedDictionary<string, JsonData> EnsureDictionary()
        {
            if (type == JsonType.Object) return inst_object;
            if (type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            SetJsonType(JsonType.Object);
            return inst_object;
        }

        private List<JsonData> EnsureList()
        {
            if (type == JsonType.Array) return inst_array;
            if (type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a list");
            SetJsonType(JsonType.Array);
            return inst_array;
        }

        private ICollection EnsureCollection()
        {
            if (type == JsonType.Array) return inst_array;
            if (type == JsonType.Object) return inst_object;
            throw new InvalidOperationException("The JsonData instance has to be initialized first");
        }

        internal static void Write(StringBuilder sb, JsonData data)
        {
            if (data == null) { sb.Append("null"); return; }
            switch (data.type)
            {
                case JsonType.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (KeyValuePair<string, JsonData> pair in data.inst_object)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(sb, pair.Key);
                        sb.Append(':');
                        Write(sb, pair.Value);
                    }
                    sb.Append('}');
                    break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < data.inst_array.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(sb, data.inst_array[i]);
                    }
                    sb.Append(']');
                    break;
                case JsonType.String: WriteString(sb, data.inst_string); break;
                case JsonType.Int: sb.Append(data.inst_int.ToString(CultureInfo.InvariantCulture)); break;
                case JsonType.Long: sb.Append(data.inst_long.ToString(CultureInfo.InvariantCulture)); break;
                case JsonType.Double: WriteDouble(sb, data.inst_double); break;
                case JsonType.Boolean: sb.Append(data.inst_boolean ? "true" : "false"); break;
                default: sb.Append("null"); break;
            }
        }

        internal static void WriteDouble(StringBuilder sb, double number)
        {
            string str = number.ToString("R", CultureInfo.InvariantCulture);
            sb.Append(str);
            if (str.IndexOf('.') < 0 && str.IndexOf('E') < 0 && !double.IsNaN(number) && !double.IsInfinity(number)) sb.Append(".0");
        }

        internal static void WriteString(StringBuilder sb, string str)
        {
            if (str == null) { sb.Append("null"); return; }
            sb.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ' || c > '~') sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        object IDictionary.this[object key]
        {
            get => EnsureDictionary().TryGetValue((string)key, out JsonData v) ? v : null;
            set => EnsureDictionary()[(string)key] = ToJsonData(value);
        }

        ICollection IDictionary.Keys => new List<string>(EnsureDictionary().Keys);

        ICollection IDictionary.Values => new List<JsonData>(EnsureDictionary().Values);

        bool IDictionary.IsFixedSize => false;

        bool IDictionary.IsReadOnly => false;

        void IDictionary.Add(object key, object value) => EnsureDictionary().Add((string)key, ToJsonData(value));

        void IDictionary.Remove(object key) => EnsureDictionary().Remove((string)key);

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            List<DictionaryEntry> entries = new List<DictionaryEntry>();
            foreach (KeyValuePair<string, JsonData> pair in EnsureDictionary()) entries.Add(new DictionaryEntry(pair.Key, pair.Value));
            return new EntryEnumerator(entries);
        }

        IEnumerator IEnumerable.GetEnumerator() => EnsureCollection().GetEnumerator();

        void ICollection.CopyTo(Array array, int index) => EnsureCollection().CopyTo(array, index);

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        private sealed class EntryEnumerator : IDictionaryEnumerator
        {
            private readonly List<DictionaryEntry> entries;
            private int pos = -1;

            public EntryEnumerator(List<DictionaryEntry> entries) { this.entries = entries; }

            public DictionaryEntry Entry => entries[pos];
            public object Key => entries[pos].Key;
            public object Value => entries[pos].Value;
            public object Current => entries[pos];
            public bool MoveNext() => ++pos < entries.Count;
            public void Reset() { pos = -1; }
        }
    }
}
