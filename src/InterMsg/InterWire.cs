/*
 * Serializes calls and messages into length-prefixed UTF-8 JSON frames and turns them back into
 * typed .NET values. Frame and ReadFrame handle the byte framing over a stream, and Request and
 * Message wrap encoded values in the envelopes described below. Encode tags every value other than
 * null, bool, int, string and enums with a wire name from TypeName. Decode reads that tag back
 * through ParseType, rebuilds the object with Build and coerces it to the caller's target type
 * with Convert. TypeName and ParseType both use sNamed, so the two directions share the same short
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

namespace InterMsg
{
    // Frames: 4-byte big-endian length, then UTF-8 JSON.
    // Client -> server: {"id":<InterRequest>,"args":[...]}; server -> client: {"id":<message id>,"data":...}.
    // Values: null, bool, int and string are plain JSON; any other value is {"$t":"<type>","v":...}
    // (model objects carry their public fields, dictionaries a list of [key, value] pairs).
    public static class InterWire
    {
        /// <summary>
        /// Upper bound on a frame body in bytes (16 MiB). ReadFrame rejects any announced length
        /// above it before allocating the body buffer.
        /// </summary>
        public const int MaxFrame = 16 * 1024 * 1024;

        /// <summary>
        /// Short wire names for built-in types. TypeName searches this table by value and ParseType
        /// by key, so an entry added here works in both directions.
        /// </summary>
        static readonly Dictionary<string, Type> sNamed = new Dictionary<string, Type>
        {
            { "object", typeof(object) }, { "bool", typeof(bool) }, { "string", typeof(string) },
            { "int", typeof(int) }, { "uint", typeof(uint) }, { "long", typeof(long) }, { "ulong", typeof(ulong) },
            { "short", typeof(short) }, { "ushort", typeof(ushort) }, { "byte", typeof(byte) }, { "sbyte", typeof(sbyte) },
            { "float", typeof(float) }, { "double", typeof(double) }
        };

        public static byte[] Frame(string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            byte[] frame = new byte[body.Length + 4];
            // The header holds the body length with the most significant byte first; a 300-byte
            // body gets the header 00 00 01 2C.
            frame[0] = (byte)(body.Length >> 24);
            frame[1] = (byte)(body.Length >> 16);
            frame[2] = (byte)(body.Length >> 8);
            frame[3] = (byte)body.Length;
            Buffer.BlockCopy(body, 0, frame, 4, body.Length);
            return frame;
        }

        /// <summary>
        /// Returns null when the stream ends before a whole header or body arrives. A length
        /// outside 0..MaxFrame raises IOException instead.
        /// </summary>
        public static string ReadFrame(Stream stream)
        {
            byte[] head = new byte[4];
            if (!ReadExactly(stream, head))
            {
                return null;
            }
            // Reassembles the big-endian length written by Frame. A first byte of 0x80 or more
            // shifts into the sign bit and gives a negative int, which the next check rejects.
            int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
            if (length < 0 || length > MaxFrame)
            {
                throw new IOException("bad frame length " + length);
            }
            byte[] body = new byte[length];
            if (!ReadExactly(stream, body))
            {
                return null;
            }
            return Encoding.UTF8.GetString(body);
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked for. A return of zero means
        /// end of stream, and false comes back even if part of the buffer was already filled.
        /// </summary>
        static bool ReadExactly(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>
        /// Builds the client-to-server envelope, with each argument encoded in order into args and
        /// the request id as id.
        /// </summary>
        public static string Request(int id, object[] args)
        {
            JsonArray list = new JsonArray();
            foreach (object arg in args)
            {
                list.Add(Encode(arg));
            }
            return new JsonObject { { "id", id }, { "args", list } }.ToJsonString();
        }

        /// <summary>
        /// Builds the server-to-client envelope, with the message id and a single encoded data
        /// value.
        /// </summary>
        public static string Message(int id, object data)
        {
            return new JsonObject { { "id", id }, { "data", Encode(data) } }.ToJsonString();
        }

        /// <summary>
        /// Maps a .NET value to a JsonNode: null stays JSON null, and bool, int and string become
        /// plain JSON. Anything else becomes {"$t": wire name, "v": payload}. For example, a long 5
        /// becomes {"$t":"long","v":5}, and a List&lt;int&gt; holding 1 and 2 becomes
        /// {"$t":"List&lt;int&gt;","v":[1,2]}.
        /// </summary>
        public static JsonNode Encode(object value)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is bool)
            {
                return JsonValue.Create((bool)value);
            }
            if (value is int)
            {
                return JsonValue.Create((int)value);
            }
            if (value is string)
            {
                return JsonValue.Create((string)value);
            }
            // Enums are sent as their Int32 value without a tag. Decode rebuilds them only when it
            // is given the enum as target, where Convert uses Enum.ToObject.
            if (type.IsEnum)
            {
                return JsonValue.Create(System.Convert.ToInt32(value));
            }
            JsonNode v;
            // The remaining integer primitives go through decimal, so long and ulong keep every
            // digit. float and double use double, because decimal cannot hold their full range.
            if (type.IsPrimitive)
            {
                v = type == typeof(float) || type == typeof(double)
                    ? JsonValue.Create(System.Convert.ToDouble(value))
                    : JsonValue.Create(System.Convert.ToDecimal(value));
            }
            else if (value is IDictionary)
            {
                // Dictionaries are checked before IEnumerable because they also enumerate. Each
                // entry becomes a two-element [key, value] array, so keys of any type survive
                // rather than having to be JSON object key strings.
                JsonArray pairs = new JsonArray();
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    pairs.Add(new JsonArray(Encode(e.Key), Encode(e.Value)));
                }
                v = pairs;
            }
            else if (value is IEnumerable)
            {
                // Arrays, lists, sets and any other enumerable become a plain JSON array of
                // encoded items. The element type travels only in the $t name.
                JsonArray items = new JsonArray();
                foreach (object o in (IEnumerable)value)
                {
                    items.Add(Encode(o));
                }
                v = items;
            }
            else
            {
                // Any other object is written as its public instance fields by name. Properties
                // and non-public fields are not sent.
                JsonObject fields = new JsonObject();
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    fields[f.Name] = Encode(f.GetValue(value));
                }
                v = fields;
            }
            // TypeName throws NotSupportedException for a type with no wire name, so encoding such
            // a value fails instead of producing an untagged object.
            return new JsonObject { { "$t", TypeName(type) }, { "v", v } };
        }

        /// <summary>
        /// Decodes without a target, so each value keeps the type the wire implies: tagged values
        /// their $t type, plain numbers int or double, and untagged arrays List&lt;object&gt;.
        /// </summary>
        public static object Decode(JsonNode node)
        {
            return Decode(node, typeof(object));
        }

        /// <summary>
        /// With target as a non-nullable value type, JSON null becomes its default (0, false);
        /// otherwise it becomes null. Every other branch hands its result to Convert for the final
        /// coercion.
        /// </summary>
        public static object Decode(JsonNode node, Type target)
        {
            if (node == null)
            {
                return target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null;
            }
            if (node is JsonObject && ((JsonObject)node).ContainsKey("$t"))
            {
                // The tag decides the concrete type and Build creates it, so Convert only has to
                // check or coerce the result to target.
                Type type = ParseType((string)node["$t"]);
                return Convert(Build(type, node["v"]), target);
            }
            if (node is JsonArray)
            {
                // An untagged array carries no element type, so its items decode as object.
                // Convert accepts the resulting List<object> only when target is object or a type
                // the list is an instance of; otherwise it throws.
                List<object> list = new List<object>();
                foreach (JsonNode item in (JsonArray)node)
                {
                    list.Add(Decode(item));
                }
                return Convert(list, target);
            }
            JsonValue value = node.AsValue();
            string s;
            bool b;
            // The value is tried first as a string, then as a bool, and finally read as a number.
            if (value.TryGetValue(out s))
            {
                return Convert(s, target);
            }
            if (value.TryGetValue(out b))
            {
                return Convert(b, target);
            }
            decimal d = value.GetValue<decimal>();
            // Whole numbers within Int32 range decode as int and all others as double, matching
            // the plain ints Encode writes. For example, 7 gives int 7, 7.5 gives double 7.5 and
            // 3000000000 gives double 3000000000.
            object number = d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue ? (object)(int)d : (object)(double)d;
            return Convert(number, target);
        }

        /// <summary>
        /// Creates an instance of the tagged type from its payload v. Arrays, dictionaries, IList
        /// types and HashSet&lt;T&gt; take their element types from the wire type and decode each
        /// item against them. Anything else is filled field by field. Non-array types need a public
        /// parameterless constructor for Activator.CreateInstance.
        /// </summary>
        static object Build(Type type, JsonNode v)
        {
            if (type.IsPrimitive)
            {
                // For example, {"$t":"byte","v":200} is read as decimal 200 and changed to byte
                // 200. A value outside the type's range makes ChangeType throw OverflowException.
                return System.Convert.ChangeType(v.GetValue<decimal>(), type);
            }
            if (type.IsArray)
            {
                // Arrays are handled before Activator.CreateInstance, which cannot create an array
                // type. The length comes from the JSON item count.
                JsonArray items = (JsonArray)v;
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Decode(items[i], element), i);
                }
                return array;
            }
            object obj = Activator.CreateInstance(type);
            if (obj is IDictionary)
            {
                // A non-generic dictionary such as Hashtable gets object keys and values.
                // Duplicate keys in the pair list overwrite through the indexer rather than
                // throwing.
                Type[] kv = type.IsGenericType ? type.GetGenericArguments() : new Type[] { typeof(object), typeof(object) };
                IDictionary dict = (IDictionary)obj;
                foreach (JsonNode pair in (JsonArray)v)
                {
                    dict[Decode(pair[0], kv[0])] = Decode(pair[1], kv[1]);
                }
                return obj;
            }
            if (obj is IList)
            {
                // ArrayList decodes its items as object, while List<T> decodes each item to T.
                Type element = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                IList list = (IList)obj;
                foreach (JsonNode item in (JsonArray)v)
                {
                    list.Add(Decode(item, element));
                }
                return obj;
            }
            // HashSet<T> implements neither IList nor IDictionary, so Add is found by reflection
            // and invoked once per item; the set drops duplicates.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(HashSet<>))
            {
                Type element = type.GetGenericArguments()[0];
                MethodInfo add = type.GetMethod("Add");
                foreach (JsonNode item in (JsonArray)v)
                {
                    add.Invoke(obj, new object[] { Decode(item, element) });
                }
                return obj;
            }
            // JSON members with no matching public instance field, or whose field is readonly, are
            // skipped. Fields absent from the JSON keep whatever the constructor set.
            foreach (KeyValuePair<string, JsonNode> field in (JsonObject)v)
            {
                FieldInfo f = type.GetField(field.Key, BindingFlags.Public | BindingFlags.Instance);
                if (f != null && !f.IsInitOnly)
                {
                    f.SetValue(obj, Decode(field.Value, f.FieldType));
                }
            }
            return obj;
        }

        /// <summary>
        /// Returns value unchanged when it is null, when target is object, or when it already fits
        /// target. Otherwise it builds enums from the integer, converts IConvertible values to
        /// primitives, string or decimal, and throws InvalidCastException for anything else. For
        /// example, int 3 becomes 3L for target long, and also for target Nullable&lt;long&gt;.
        /// </summary>
        static object Convert(object value, Type target)
        {
            if (value == null || target == typeof(object) || target.IsInstanceOfType(value))
            {
                return value;
            }
            Type underlying = Nullable.GetUnderlyingType(target) ?? target;
            if (underlying.IsEnum)
            {
                // ToInt64 accepts the int that a plain JSON number decodes to, which is how Encode
                // sends enums.
                return Enum.ToObject(underlying, System.Convert.ToInt64(value));
            }
            if (value is IConvertible && (underlying.IsPrimitive || underlying == typeof(string) || underlying == typeof(decimal)))
            {
                return System.Convert.ChangeType(value, underlying);
            }
            throw new InvalidCastException("cannot decode " + value.GetType().Name + " as " + target.Name);
        }

        /// <summary>
        /// Builds the wire name from the sNamed short names first, then T[] for arrays, then
        /// Name&lt;args&gt; for generics with the backtick arity removed. For example,
        /// Dictionary&lt;string, List&lt;int&gt;&gt; gives
        /// "Dictionary&lt;string,List&lt;int&gt;&gt;".
        /// </summary>
        public static string TypeName(Type type)
        {
            foreach (KeyValuePair<string, Type> named in sNamed)
            {
                if (named.Value == type)
                {
                    return named.Key;
                }
            }
            if (type.IsArray)
            {
                return TypeName(type.GetElementType()) + "[]";
            }
            if (type.IsGenericType)
            {
                string name = type.Name.Substring(0, type.Name.IndexOf('`'));
                List<string> args = new List<string>();
                foreach (Type a in type.GetGenericArguments())
                {
                    args.Add(TypeName(a));
                }
                return name + "<" + string.Join(",", args.ToArray()) + ">";
            }
            // ArrayList, Hashtable and types in the InterMsg namespace are named by their bare
            // Name, matching the lookups at the end of ParseType.
            if (type == typeof(ArrayList) || type == typeof(Hashtable) || type.Namespace == "InterMsg")
            {
                return type.Name;
            }
            throw new NotSupportedException("no wire name for " + type.FullName);
        }

        /// <summary>
        /// Inverse of TypeName. Generic arguments are split at top-level commas only, with depth
        /// tracking bracket nesting. For "Dictionary&lt;string,List&lt;int&gt;&gt;", the comma at
        /// depth 0 ends "string", the inner brackets raise and lower depth, and "List&lt;int&gt;"
        /// runs up to the final character.
        /// </summary>
        public static Type ParseType(string name)
        {
            name = name.Trim();
            Type type;
            if (sNamed.TryGetValue(name, out type))
            {
                return type;
            }
            // The array suffix is checked before generics, so "List<int>[]" parses as an array of
            // List<int>.
            if (name.EndsWith("[]"))
            {
                return ParseType(name.Substring(0, name.Length - 2)).MakeArrayType();
            }
            int open = name.IndexOf('<');
            if (open > 0)
            {
                List<Type> args = new List<Type>();
                int depth = 0;
                int start = open + 1;
                // The last character is treated as the closing '>' and left out of the final
                // argument by the Substring after the loop.
                for (int i = start; i < name.Length - 1; i++)
                {
                    char c = name[i];
                    if (c == '<')
                    {
                        depth++;
                    }
                    else if (c == '>')
                    {
                        depth--;
                    }
                    else if (c == ',' && depth == 0)
                    {
                        args.Add(ParseType(name.Substring(start, i - start)));
                        start = i + 1;
                    }
                }
                args.Add(ParseType(name.Substring(start, name.Length - 1 - start)));
                string generic = name.Substring(0, open);
                // Only List, Dictionary and HashSet are accepted as generic definitions.
                Type def = generic == "List" ? typeof(List<>)
                    : generic == "Dictionary" ? typeof(Dictionary<,>)
                    : generic == "HashSet" ? typeof(HashSet<>)
                    : null;
                if (def == null)
                {
                    throw new NotSupportedException("unknown wire type " + name);
                }
                return def.MakeGenericType(args.ToArray());
            }
            if (name == "ArrayList")
            {
                return typeof(ArrayList);
            }
            if (name == "Hashtable")
            {
                return typeof(Hashtable);
            }
            // Other names are looked up in the InterMsg namespace of this assembly; for example,
            // "MountShowInfo" resolves to InterMsg.MountShowInfo.
            type = typeof(InterWire).Assembly.GetType("InterMsg." + name);
            if (type == null)
            {
                throw new NotSupportedException("unknown wire type " + name);
            }
            return type;
        }
    }
}
