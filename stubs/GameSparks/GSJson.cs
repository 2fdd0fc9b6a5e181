// Stand-in for the GameSparks SDK: reads and writes JSON (objects are GSData, arrays List<object>, numbers double).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace GameSparks.Core
{
    internal static class GSJson
    {
        public static object Parse(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return Read(document.RootElement);
            }
        }

        public static GSData ParseObject(string json, string what)
        {
            GSData data = Parse(json ?? "null") as GSData;
            if (data == null)
            {
                throw new ArgumentException(what + " must be a JSON object: " + json);
            }
            return data;
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    GSData data = new GSData();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        data.BaseData[property.Name] = Read(property.Value);
                    }
                    return data;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list;
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Write(object value)
        {
            StringBuilder text = new StringBuilder();
            Write(text, value);
            return text.ToString();
        }

        private static void Write(StringBuilder text, object value)
        {
            if (value == null)
            {
                text.Append("null");
            }
            else if (value is string s)
            {
                WriteString(text, s);
            }
            else if (value is bool b)
            {
                text.Append(b ? "true" : "false");
            }
            else if (value is GSData data)
            {
                Write(text, data.BaseData);
            }
            else if (value is IDictionary<string, object> map)
            {
                text.Append('{');
                bool first = true;
                foreach (KeyValuePair<string, object> pair in map)
                {
                    if (!first)
                    {
                        text.Append(',');
                    }
                    first = false;
                    WriteString(text, pair.Key);
                    text.Append(':');
                    Write(text, pair.Value);
                }
                text.Append('}');
            }
            else if (value is IEnumerable items)
            {
                text.Append('[');
                bool first = true;
                foreach (object item in items)
                {
                    if (!first)
                    {
                        text.Append(',');
                    }
                    first = false;
                    Write(text, item);
                }
                text.Append(']');
            }
            else if (value is double || value is float || value is decimal)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (d == Math.Floor(d) && Math.Abs(d) < 1e15)
                {
                    text.Append(((long)d).ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    text.Append(d.ToString("R", CultureInfo.InvariantCulture));
                }
            }
            else if (value is int || value is long || value is short || value is byte
                || value is uint || value is ulong || value is ushort || value is sbyte)
            {
                text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(text, value.ToString());
            }
        }

        private static void WriteString(StringBuilder text, string s)
        {
            text.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"':
                        text.Append("\\\"");
                        break;
                    case '\\':
                        text.Append("\\\\");
                        break;
                    case '\n':
                        text.Append("\\n");
                        break;
                    case '\r':
                        text.Append("\\r");
                        break;
                    case '\t':
                        text.Append("\\t");
                        break;
                    default:
                        if (c < ' ')
                        {
                            text.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            text.Append(c);
                        }
                        break;
                }
            }
            text.Append('"');
        }
    }
}
