// Stand-in for LitJson's JsonMapper: a small working replacement for LitJson, which NuGet does not serve here.
using System;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        private static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };

        public static JsonData ToObject(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json, options))
            {
                return Read(document.RootElement);
            }
        }

        public static T ToObject<T>(string json)
        {
            JsonData data = ToObject(json);
            if (data is T)
            {
                return (T)(object)data;
            }
            // Unlike LitJson, which builds nested objects, arrays and lists of each member's own
            // type, this stub fills only top-level public fields and writable properties, and
            // passes every nested value through Convert below.
            object target = Activator.CreateInstance(typeof(T));
            for (int i = 0; i < data.Count; i++)
            {
                string name = data.GetKeyAt(i);
                FieldInfo field = typeof(T).GetField(name, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    field.SetValue(target, Convert(data[i], field.FieldType));
                    continue;
                }
                PropertyInfo property = typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(data[i], property.PropertyType));
                }
            }
            return (T)target;
        }

        private static object Convert(JsonData value, Type type)
        {
            if (value == null || type == typeof(JsonData))
            {
                return value;
            }
            return System.Convert.ChangeType(value.ToString(), type, CultureInfo.CurrentCulture);
        }

        private static JsonData Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonData obj = JsonData.NewObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = Read(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonData array = JsonData.NewArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(Read(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    int intValue;
                    long longValue;
                    if (element.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    {
                        if (element.TryGetInt32(out intValue))
                        {
                            return intValue;
                        }
                        if (element.TryGetInt64(out longValue))
                        {
                            return longValue;
                        }
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
