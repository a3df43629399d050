/*
 * Holds a JSON tree in memory, builds it field by field for saving, parses it from text through
 * Newtonsoft's token reader and writes it back as compact JSON text. One class stands for every
 * node, and a kind tag picks which value field or child list is in use. Parsing fills a node by
 * switching its kind on each token. GetValue converts a leaf to a requested .NET type, and the
 * implicit bool lets callers test for a missing field and a JSON null in one step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using NJ = Newtonsoft.Json.Linq;

namespace Prinelix.Serialization.Json
{
    // A JSON tree: an object (named fields in order), an array, a string, a number, a bool or null.
    public class JObject
    {
        private enum Kind { Null, Object, Array, String, Number, Bool }

        private Kind _kind;
        /// <summary>
        /// Field names, matched by index to _children; array items are added with Add and use only
        /// _children.
        /// </summary>
        private readonly List<string> _keys = new List<string>();
        private readonly List<JObject> _children = new List<JObject>();
        /// <summary>
        /// Only the value field that matches _kind is meaningful; the others keep their defaults.
        /// </summary>
        private string _string;
        private double _number;
        private bool _bool;

        public JObject()
        {
            _kind = Kind.Object;
        }

        public JObject(string json)
        {
            // Date parsing is off, so ISO date strings stay String tokens and reach Read's default
            // case, where JSerializer later parses them with the round-trip kind. Malformed text
            // throws from the reader, which SaveManager.LoadSaveFile catches.
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                Read(NJ.JToken.ReadFrom(reader));
            }
        }

        private JObject(Kind kind)
        {
            _kind = kind;
        }

        // Field values for objects, items for arrays; empty for plain values.
        public IList<JObject> Children => _children;

        internal bool IsObject => _kind == Kind.Object;

        internal static JObject CreateNull() => new JObject(Kind.Null);
        internal static JObject CreateArray() => new JObject(Kind.Array);
        /// <summary>
        /// A null string becomes a JSON null node, not an empty string, so it reads back as null.
        /// </summary>
        internal static JObject CreateString(string value) => value == null ? CreateNull() : new JObject(Kind.String) { _string = value };
        internal static JObject CreateBool(bool value) => new JObject(Kind.Bool) { _bool = value };
        /// <summary>
        /// Doubles are stored as given; the float overload goes through its "R" text first, because
        /// widening 0.1f directly would give 0.100000001490116.
        /// </summary>
        internal static JObject CreateNumber(double value) => new JObject(Kind.Number) { _number = value };
        // Keeps a float's shortest text form, so 0.1f is written as 0.1.
        internal static JObject CreateNumber(float value) => CreateNumber(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

        /// <summary>
        /// False both for a C# null reference, which is what GetField returns for a missing name,
        /// and for a JSON null node, so a single `if (field)` skips either case.
        /// </summary>
        public static implicit operator bool(JObject data) => !ReferenceEquals(data, null) && data._kind != Kind.Null;

        public bool IsNull() => _kind == Kind.Null;

        // A field of the same name is replaced; a null node becomes an object.
        public void AddField(string name, JObject value)
        {
            if (_kind == Kind.Null)
            {
                _kind = Kind.Object;
            }
            value = value ?? CreateNull();
            // A repeated name replaces the value in place and keeps its first position: adding
            // "a", "b" and then "a" again leaves keys [a, b] with the new value at index 0.
            int index = _keys.IndexOf(name);
            if (index >= 0)
            {
                _children[index] = value;
                return;
            }
            _keys.Add(name);
            _children.Add(value);
        }

        public void AddField(string name, string value) => AddField(name, CreateString(value));
        public void AddField(string name, bool value) => AddField(name, CreateBool(value));
        public void AddField(string name, int value) => AddField(name, CreateNumber(value));
        public void AddField(string name, float value) => AddField(name, CreateNumber(value));

        /// <summary>
        /// A null item is stored as a JSON null, so Write never meets a C# null child.
        /// </summary>
        internal void Add(JObject item) => _children.Add(item ?? CreateNull());

        /// <summary>
        /// Returns a C# null, not a Null node, when the name is absent or this node isn't an
        /// object; a field saved as null comes back as a Null node.
        /// </summary>
        public JObject GetField(string name)
        {
            int index = _kind == Kind.Object ? _keys.IndexOf(name) : -1;
            return index >= 0 ? _children[index] : null;
        }

        public T GetValue<T>() => (T)GetValue(typeof(T));

        internal object GetValue(Type type)
        {
            // Asking for a string never throws. Strings come back as they are and null as null;
            // any other node gives its JSON text, so a number 1.5 gives "1.5".
            if (type == typeof(string))
            {
                return _kind == Kind.String ? _string : _kind == Kind.Null ? null : ToString();
            }
            if (_kind == Kind.Null)
            {
                // A null node gives the type's default: 0, false or a zeroed struct.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (_kind == Kind.Object || _kind == Kind.Array)
            {
                throw new JSerializerException("A JSON " + _kind + " has no " + type.Name + " value.");
            }
            if (type.IsEnum)
            {
                // Enum.Parse matches names case-sensitively; a number is cast to long first, so
                // 2.9 maps to the member whose value is 2.
                return _kind == Kind.String ? Enum.Parse(type, _string) : Enum.ToObject(type, (long)_number);
            }
            if (type == typeof(bool) && _kind == Kind.String)
            {
                return bool.Parse(_string);
            }
            // Bools count as 1 or 0, and strings are parsed by Convert.ChangeType with the
            // invariant culture. A number converted to an integer rounds to nearest with ties to
            // even, so 2.7 gives 3 and 2.5 gives 2, and an out-of-range value such as 1e10 for an
            // int throws.
            object raw = _kind == Kind.Number ? _number : _kind == Kind.Bool ? (_bool ? 1.0 : 0.0) : (object)_string;
            // Bool targets bypass ChangeType, and a number counts as true when it is non-zero.
            return type == typeof(bool) ? _kind == Kind.Bool ? _bool : _number != 0 : Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        /// <summary>
        /// Writes compact JSON with no whitespace; JsonConvert.ToString quotes and escapes both the
        /// keys and the string values.
        /// </summary>
        private void Write(StringBuilder builder)
        {
            switch (_kind)
            {
                case Kind.Object:
                case Kind.Array:
                    bool isObject = _kind == Kind.Object;
                    builder.Append(isObject ? '{' : '[');
                    for (int i = 0; i < _children.Count; i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(',');
                        }
                        if (isObject)
                        {
                            builder.Append(JsonConvert.ToString(_keys[i])).Append(':');
                        }
                        _children[i].Write(builder);
                    }
                    builder.Append(isObject ? '}' : ']');
                    break;
                case Kind.String:
                    builder.Append(JsonConvert.ToString(_string));
                    break;
                case Kind.Number:
                    // JSON has no NaN or Infinity, so those are written as 0; finite values use
                    // the round-trip format, so they parse back to the same double.
                    builder.Append(double.IsFinite(_number) ? _number.ToString("R", CultureInfo.InvariantCulture) : "0");
                    break;
                case Kind.Bool:
                    builder.Append(_bool ? "true" : "false");
                    break;
                default:
                    builder.Append("null");
                    break;
            }
        }

        /// <summary>
        /// Only called on newly made nodes, so the child lists start empty before they are filled.
        /// </summary>
        private void Read(NJ.JToken token)
        {
            switch (token.Type)
            {
                case NJ.JTokenType.Object:
                    _kind = Kind.Object;
                    foreach (NJ.JProperty property in ((NJ.JObject)token).Properties())
                    {
                        // Goes through AddField, so a repeated property name ends up as one entry.
                        AddField(property.Name, FromToken(property.Value));
                    }
                    break;
                case NJ.JTokenType.Array:
                    _kind = Kind.Array;
                    foreach (NJ.JToken item in token)
                    {
                        _children.Add(FromToken(item));
                    }
                    break;
                case NJ.JTokenType.Integer:
                case NJ.JTokenType.Float:
                    _kind = Kind.Number;
                    // Integers become doubles, so whole numbers above 2^53 lose precision;
                    // 9007199254740993 reads as 9007199254740992.
                    _number = (double)token;
                    break;
                case NJ.JTokenType.Boolean:
                    _kind = Kind.Bool;
                    _bool = (bool)token;
                    break;
                case NJ.JTokenType.Null:
                case NJ.JTokenType.Undefined:
                    _kind = Kind.Null;
                    break;
                // Strings and any other token type are kept in their string form.
                default:
                    _kind = Kind.String;
                    _string = (string)token;
                    break;
            }
        }

        private static JObject FromToken(NJ.JToken token)
        {
            // Starts as Null and Read then sets the real kind.
            var data = new JObject(Kind.Null);
            data.Read(token);
            return data;
        }
    }
}
