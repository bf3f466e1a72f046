// Stand-in for LitJson's JsonData: a small working replacement for LitJson, which NuGet does not serve here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// Unlike LitJson's JsonData, this stub has no explicit casts to string, int, long, double or
    /// bool and no GetJsonType or SetJsonType, so code that relies on them will not build against
    /// it.
    /// </summary>
    public class JsonData : IDictionary, IList, IEquatable<JsonData>
    {
        private enum Kind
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

        private Kind kind;
        private OrderedDictionary<string, JsonData> entries;
        private List<JsonData> items;
        private string stringValue;
        private long longValue;
        private double doubleValue;
        private bool boolValue;

        public JsonData()
        {
        }

        public JsonData(object obj)
        {
            if (obj is string)
            {
                kind = Kind.String;
                stringValue = (string)obj;
            }
            else if (obj is bool)
            {
                kind = Kind.Boolean;
                boolValue = (bool)obj;
            }
            else if (obj is int)
            {
                kind = Kind.Int;
                longValue = (int)obj;
            }
            else if (obj is long)
            {
                kind = Kind.Long;
                longValue = (long)obj;
            }
            else if (obj is double || obj is float)
            {
                kind = Kind.Double;
                doubleValue = Convert.ToDouble(obj, CultureInfo.InvariantCulture);
            }
            else
            {
                throw new ArgumentException("Unable to wrap the given object with JsonData");
            }
        }

        public bool IsObject { get { return kind == Kind.Object; } }
        public bool IsArray { get { return kind == Kind.Array; } }
        public bool IsString { get { return kind == Kind.String; } }
        public bool IsInt { get { return kind == Kind.Int; } }
        public bool IsLong { get { return kind == Kind.Long; } }
        public bool IsDouble { get { return kind == Kind.Double; } }
        public bool IsBoolean { get { return kind == Kind.Boolean; } }

        public int Count
        {
            get
            {
                if (kind == Kind.Array)
                {
                    return items.Count;
                }
                if (kind == Kind.Object)
                {
                    return entries.Count;
                }
                throw new InvalidOperationException("Instance of JsonData is not a collection");
            }
        }

        public JsonData this[string key]
        {
            get
            {
                JsonData value;
                if (!Dict().TryGetValue(key, out value))
                {
                    throw new KeyNotFoundException("The given key '" + key + "' was not present in the JsonData object.");
                }
                return value;
            }
            set
            {
                Dict()[key] = value;
            }
        }

        public JsonData this[int index]
        {
            get
            {
                if (kind == Kind.Object)
                {
                    return entries.GetAt(index).Value;
                }
                return List()[index];
            }
            set
            {
                if (kind == Kind.Object)
                {
                    entries.SetAt(index, value);
                }
                else
                {
                    List()[index] = value;
                }
            }
        }

        public int Add(object value)
        {
            List<JsonData> list = List();
            list.Add(Wrap(value));
            return list.Count - 1;
        }

        public string ToJson()
        {
            StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
            Write(writer, false, 0);
            return writer.ToString();
        }

        public void ToJson(JsonWriter writer)
        {
            Write(writer.TextWriter, writer.PrettyPrint, 0);
        }

        /// <summary>
        /// For objects and arrays this stub returns their JSON text, and for an unset value it
        /// returns an empty string. LitJson instead returns fixed labels: "JsonData object",
        /// "JsonData array" and "Uninitialized JsonData".
        /// </summary>
        public override string ToString()
        {
            switch (kind)
            {
                case Kind.String:
                    return stringValue;
                case Kind.Int:
                case Kind.Long:
                    return longValue.ToString();
                case Kind.Double:
                    return doubleValue.ToString();
                case Kind.Boolean:
                    return boolValue.ToString();
                case Kind.Object:
                case Kind.Array:
                    return ToJson();
                default:
                    return string.Empty;
            }
        }

        public bool Equals(JsonData other)
        {
            if (other == null || other.kind != kind)
            {
                return false;
            }
            switch (kind)
            {
                case Kind.String:
                    return stringValue == other.stringValue;
                case Kind.Int:
                case Kind.Long:
                    return longValue == other.longValue;
                case Kind.Double:
                    return doubleValue == other.doubleValue;
                case Kind.Boolean:
                    return boolValue == other.boolValue;
                case Kind.None:
                    return true;
                default:
                    return ReferenceEquals(this, other);
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as JsonData);
        }

        public override int GetHashCode()
        {
            switch (kind)
            {
                case Kind.String:
                    return stringValue == null ? 0 : stringValue.GetHashCode();
                case Kind.Int:
                case Kind.Long:
                    return longValue.GetHashCode();
                case Kind.Double:
                    return doubleValue.GetHashCode();
                case Kind.Boolean:
                    return boolValue.GetHashCode();
                case Kind.None:
                    return 0;
                default:
                    return base.GetHashCode();
            }
        }

        public static implicit operator JsonData(string data)
        {
            return new JsonData { kind = Kind.String, stringValue = data };
        }

        public static implicit operator JsonData(bool data)
        {
            return new JsonData { kind = Kind.Boolean, boolValue = data };
        }

        public static implicit operator JsonData(int data)
        {
            return new JsonData { kind = Kind.Int, longValue = data };
        }

        public static implicit operator JsonData(long data)
        {
            return new JsonData { kind = Kind.Long, longValue = data };
        }

        public static implicit operator JsonData(double data)
        {
            return new JsonData { kind = Kind.Double, doubleValue = data };
        }

        internal static JsonData NewObject()
        {
            return new JsonData { kind = Kind.Object, entries = new OrderedDictionary<string, JsonData>() };
        }

        internal static JsonData NewArray()
        {
            return new JsonData { kind = Kind.Array, items = new List<JsonData>() };
        }

        internal string GetKeyAt(int index)
        {
            return Dict().GetAt(index).Key;
        }

        private static JsonData Wrap(object value)
        {
            if (value == null || value is JsonData)
            {
                return (JsonData)value;
            }
            return new JsonData(value);
        }

        private OrderedDictionary<string, JsonData> Dict()
        {
            if (kind == Kind.None)
            {
                kind = Kind.Object;
                entries = new OrderedDictionary<string, JsonData>();
            }
            if (kind != Kind.Object)
            {
                throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            }
            return entries;
        }

        private List<JsonData> List()
        {
            if (kind == Kind.None)
            {
                kind = Kind.Array;
                items = new List<JsonData>();
            }
            if (kind != Kind.Array)
            {
                throw new InvalidOperationException("Instance of JsonData is not a list");
            }
            return items;
        }

        private void Write(TextWriter writer, bool pretty, int depth)
        {
            switch (kind)
            {
                case Kind.String:
                    WriteString(writer, stringValue);
                    break;
                case Kind.Int:
                case Kind.Long:
                    writer.Write(longValue.ToString(CultureInfo.InvariantCulture));
                    break;
                case Kind.Double:
                    string number = doubleValue.ToString("R", CultureInfo.InvariantCulture);
                    if (number.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
                    {
                        number += ".0";
                    }
                    writer.Write(number);
                    break;
                case Kind.Boolean:
                    writer.Write(boolValue ? "true" : "false");
                    break;
                case Kind.Array:
                    writer.Write('[');
                    for (int i = 0; i < items.Count; i++)
                    {
                        WriteSeparator(writer, pretty, depth + 1, i > 0);
                        WriteItem(writer, items[i], pretty, depth + 1);
                    }
                    WriteClose(writer, pretty, depth, items.Count > 0, ']');
                    break;
                case Kind.Object:
                    writer.Write('{');
                    int index = 0;
                    foreach (KeyValuePair<string, JsonData> entry in entries)
                    {
                        WriteSeparator(writer, pretty, depth + 1, index++ > 0);
                        WriteString(writer, entry.Key);
                        writer.Write(pretty ? ": " : ":");
                        WriteItem(writer, entry.Value, pretty, depth + 1);
                    }
                    WriteClose(writer, pretty, depth, entries.Count > 0, '}');
                    break;
            }
        }

        private static void WriteItem(TextWriter writer, JsonData item, bool pretty, int depth)
        {
            if (item == null)
            {
                writer.Write("null");
            }
            else
            {
                item.Write(writer, pretty, depth);
            }
        }

        private static void WriteSeparator(TextWriter writer, bool pretty, int depth, bool comma)
        {
            if (comma)
            {
                writer.Write(',');
            }
            if (pretty)
            {
                writer.Write('\n');
                writer.Write(new string(' ', depth * 4));
            }
        }

        private static void WriteClose(TextWriter writer, bool pretty, int depth, bool any, char close)
        {
            if (pretty && any)
            {
                writer.Write('\n');
                writer.Write(new string(' ', depth * 4));
            }
            writer.Write(close);
        }

        private static void WriteString(TextWriter writer, string text)
        {
            if (text == null)
            {
                writer.Write("null");
                return;
            }
            StringBuilder sb = new StringBuilder(text.Length + 2);
            sb.Append('"');
            foreach (char c in text)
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
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
            writer.Write(sb.ToString());
        }

        // ICollection, shared by IDictionary and IList
        int ICollection.Count { get { return Count; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }

        void ICollection.CopyTo(Array array, int index)
        {
            if (kind == Kind.Object)
            {
                ((ICollection)entries).CopyTo(array, index);
            }
            else
            {
                ((ICollection)List()).CopyTo(array, index);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (kind == Kind.Object)
            {
                return ((IDictionary)entries).GetEnumerator();
            }
            return List().GetEnumerator();
        }

        // IDictionary (objects); keys and values in insertion order
        bool IDictionary.IsFixedSize { get { return false; } }
        bool IDictionary.IsReadOnly { get { return false; } }
        ICollection IDictionary.Keys { get { return new List<string>(Dict().Keys); } }
        ICollection IDictionary.Values { get { return new List<JsonData>(Dict().Values); } }

        object IDictionary.this[object key]
        {
            get { return this[(string)key]; }
            set { this[(string)key] = Wrap(value); }
        }

        void IDictionary.Add(object key, object value)
        {
            Dict().Add((string)key, Wrap(value));
        }

        void IDictionary.Clear()
        {
            Dict().Clear();
        }

        bool IDictionary.Contains(object key)
        {
            return Dict().ContainsKey((string)key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return ((IDictionary)Dict()).GetEnumerator();
        }

        void IDictionary.Remove(object key)
        {
            Dict().Remove((string)key);
        }

        // IList (arrays)
        bool IList.IsFixedSize { get { return false; } }
        bool IList.IsReadOnly { get { return false; } }

        object IList.this[int index]
        {
            get { return List()[index]; }
            set { List()[index] = Wrap(value); }
        }

        void IList.Clear()
        {
            List().Clear();
        }

        bool IList.Contains(object value)
        {
            return List().Contains(Wrap(value));
        }

        int IList.IndexOf(object value)
        {
            return List().IndexOf(Wrap(value));
        }

        void IList.Insert(int index, object value)
        {
            List().Insert(index, Wrap(value));
        }

        void IList.Remove(object value)
        {
            List().Remove(Wrap(value));
        }

        void IList.RemoveAt(int index)
        {
            List().RemoveAt(index);
        }
    }
}
