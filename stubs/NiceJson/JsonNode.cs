// Stand-in for the NiceJson library: a small JSON tree (objects, arrays, strings, numbers, bools,
// null) with the members and conversions the save system uses. Parsing and writing are done by
// System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace NiceJson
{
    /// <summary>
    /// Any JSON value. Strings, ints and bools convert to a node implicitly, and a node converts
    /// back to them implicitly or by cast; a missing value (C# null) reads as null, 0 or false.
    /// </summary>
    public abstract class JsonNode
    {
        #region Parsing and writing

        /// <summary>
        /// Parses JSON text into a node tree; throws a JsonException on malformed text.
        /// </summary>
        public static JsonNode ParseJsonString(string jsonString)
        {
            using (var document = JsonDocument.Parse(jsonString))
                return FromElement(document.RootElement);
        }

        /// <summary>
        /// Compact JSON text of this node.
        /// </summary>
        public string ToJsonString()
        {
            var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                    WriteTo(writer);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal abstract void WriteTo(Utf8JsonWriter writer);

        internal static void Write(Utf8JsonWriter writer, JsonNode node)
        {
            if (node is null)
                writer.WriteNullValue();
            else
                node.WriteTo(writer);
        }

        private static JsonNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (var property in element.EnumerateObject())
                        obj[property.Name] = FromElement(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    var array = new JsonArray();
                    foreach (var item in element.EnumerateArray())
                        array.Add(FromElement(item));
                    return array;
                case JsonValueKind.String:
                    return new JsonValue(element.GetString());
                case JsonValueKind.Number:
                    return element.TryGetInt64(out var integer)
                        ? new JsonValue(integer)
                        : new JsonValue(element.GetDouble());
                case JsonValueKind.True:
                    return new JsonValue(true);
                case JsonValueKind.False:
                    return new JsonValue(false);
                default:
                    return new JsonValue(null);
            }
        }

        #endregion

        #region Object access

        /// <summary>
        /// Member of an object node; a missing key reads as null. Only objects can be indexed.
        /// </summary>
        public virtual JsonNode this[string key]
        {
            get => throw new InvalidOperationException($"[NiceJson] {GetType().Name} has no keys");
            set => throw new InvalidOperationException($"[NiceJson] {GetType().Name} has no keys");
        }

        /// <summary>
        /// True if this is an object with that key.
        /// </summary>
        public virtual bool ContainsKey(string key) => false;

        #endregion

        #region Conversions

        public static implicit operator JsonNode(string value) => new JsonValue(value);
        public static implicit operator JsonNode(int value) => new JsonValue((long)value);
        public static implicit operator JsonNode(bool value) => new JsonValue(value);

        public static implicit operator string(JsonNode node) => node?.AsString();
        public static implicit operator int(JsonNode node) => node is null ? 0 : node.AsInt();
        public static implicit operator bool(JsonNode node) => !(node is null) && node.AsBool();

        internal virtual string AsString() => ToJsonString();
        internal virtual int AsInt() => throw new InvalidCastException($"[NiceJson] {GetType().Name} is not a number");
        internal virtual bool AsBool() => throw new InvalidCastException($"[NiceJson] {GetType().Name} is not a bool");

        #endregion

        /// <summary>
        /// A string node gives its plain text, other values their JSON text.
        /// </summary>
        public override string ToString() => AsString();
    }

    /// <summary>
    /// A JSON object; keys keep their insertion order.
    /// </summary>
    public class JsonObject : JsonNode
    {
        private readonly Dictionary<string, JsonNode> _members = new Dictionary<string, JsonNode>();

        public override JsonNode this[string key]
        {
            get => _members.TryGetValue(key, out var value) ? value : null;
            set => _members[key] = value;
        }

        public override bool ContainsKey(string key) => _members.ContainsKey(key);

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var member in _members)
            {
                writer.WritePropertyName(member.Key);
                Write(writer, member.Value);
            }
            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// A JSON array of nodes.
    /// </summary>
    public class JsonArray : JsonNode, IEnumerable<JsonNode>
    {
        private readonly List<JsonNode> _items = new List<JsonNode>();

        public void Add(JsonNode item) => _items.Add(item);

        public IEnumerator<JsonNode> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (var item in _items)
                Write(writer, item);
            writer.WriteEndArray();
        }
    }

    /// <summary>
    /// A string, number (long or double), bool or null.
    /// </summary>
    internal sealed class JsonValue : JsonNode
    {
        private readonly object _value;

        internal JsonValue(object value)
        {
            _value = value;
        }

        internal override string AsString()
        {
            switch (_value)
            {
                case null: return null;
                case string text: return text;
                case bool flag: return flag ? "true" : "false";
                default: return Convert.ToString(_value, CultureInfo.InvariantCulture);
            }
        }

        internal override int AsInt()
        {
            switch (_value)
            {
                case null: return 0;
                case string text: return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
                case bool flag: return flag ? 1 : 0;
                default: return Convert.ToInt32(_value, CultureInfo.InvariantCulture);
            }
        }

        internal override bool AsBool()
        {
            switch (_value)
            {
                case null: return false;
                case bool flag: return flag;
                case string text: return bool.Parse(text);
                default: return Convert.ToDouble(_value, CultureInfo.InvariantCulture) != 0;
            }
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            switch (_value)
            {
                case null: writer.WriteNullValue(); break;
                case string text: writer.WriteStringValue(text); break;
                case bool flag: writer.WriteBooleanValue(flag); break;
                case long integer: writer.WriteNumberValue(integer); break;
                default: writer.WriteNumberValue(Convert.ToDouble(_value, CultureInfo.InvariantCulture)); break;
            }
        }
    }
}
