// Stand-in for UnityEngine.JsonUtility: JSON of the fields Unity serializes (public and [SerializeField], no properties, no dictionaries).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsArray || obj is IList) return "{}";
            StringBuilder sb = new StringBuilder();
            JsonWriter.WriteObject(sb, obj, prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (JsonDocument doc = Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                object result = Cloner.New(type);
                JsonReader.ReadInto(doc.RootElement, result, type, null);
                return result;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            using (JsonDocument doc = Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                JsonReader.ReadInto(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), null);
            }
        }

        private static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}

namespace UnityEngine.StandIn
{
    internal static partial class JsonWriter
    {
        public static void WriteObject(StringBuilder sb, object obj, bool pretty, int indent, int depth)
        {
            FieldInfo[] fields = Cloner.SerializedFields(obj.GetType());
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in fields)
            {
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, indent + 1, depth + 1);
            }
            if (!first) NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        private static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (!pretty) return;
            sb.Append('\n').Append(' ', indent * 4);
        }

        private static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int indent, int depth)
        {
            if (type == typeof(string)) { WriteString(sb, (string)value ?? ""); return; }
            if (type == typeof(bool)) { sb.Append((bool)value ? "true" : "false"); return; }
            if (type == typeof(float)) { sb.Append(FormatFloat((float)value)); return; }
            if (type == typeof(double)) { sb.Append(FormatDouble((double)value)); return; }
            if (type == typeof(char)) { sb.Append((int)(char)value); return; }
            if (type.IsEnum) { sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (type.IsPrimitive || type == typeof(decimal)) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                sb.Append("{\"instanceID\":").Append(value is Object o && o ? o.GetInstanceID() : 0).Append('}');
                return;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (value is IList list)
                {
                    foreach (object item in list)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, indent + 1);
                        WriteValue(sb, item, element, pretty, indent + 1, depth + 1);
                    }
                }
                if (!first) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            if (depth > 10)
            {
                sb.Append("{}");
                return;
            }
            WriteObject(sb, value ?? Cloner.New(type), pretty, indent, depth);
        }

        private static string FormatFloat(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) return "0.0";
            string s = f.ToString("R", CultureInfo.InvariantCulture);
            return s.Contains("E") || s.Contains(".") ? s : s + ".0";
        }

        private static string FormatDouble(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d)) return "0.0";
            string s = d.ToString("R", CultureInfo.InvariantCulture);
            return s.Contains("E") || s.Contains(".") ? s : s + ".0";
        }

        public static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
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
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>Reads JSON into fields as Unity does; a resolver may take over values (prefab refs).</summary>
    internal static partial class JsonReader
    {
        public delegate bool Resolver(JsonElement element, Type type, out object value);

        public static void ReadInto(JsonElement obj, object target, Type type, Resolver resolver)
        {
            foreach (FieldInfo f in Cloner.SerializedFields(type))
            {
                if (!obj.TryGetProperty(f.Name, out JsonElement e)) continue;
                f.SetValue(target, ReadValue(e, f.FieldType, f.GetValue(target), resolver));
            }
        }

        public static object ReadValue(JsonElement e, Type type, object existing, Resolver resolver)
        {
            if (resolver != null && resolver(e, type, out object resolved)) return resolved;
            try
            {
                if (type == typeof(string))
                {
                    return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText();
                }
                if (type == typeof(bool))
                {
                    return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
                }
                if (type.IsEnum)
                {
                    if (e.ValueKind == JsonValueKind.String) return Enum.Parse(type, e.GetString(), true);
                    return Enum.ToObject(type, e.GetInt64());
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    if (e.ValueKind == JsonValueKind.Number)
                    {
                        if (type == typeof(float)) return (float)e.GetDouble();
                        if (type == typeof(double)) return e.GetDouble();
                        if (type == typeof(decimal)) return e.GetDecimal();
                        if (type == typeof(char)) return (char)e.GetInt32();
                        if (e.TryGetInt64(out long l)) return Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
                        if (type == typeof(ulong) && e.TryGetUInt64(out ulong ul)) return ul;
                        return Convert.ChangeType(Math.Truncate(e.GetDouble()), type, CultureInfo.InvariantCulture);
                    }
                    if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), type, CultureInfo.InvariantCulture);
                    if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return Convert.ChangeType(e.ValueKind == JsonValueKind.True, type, CultureInfo.InvariantCulture);
                    return existing;
                }
                if (typeof(Object).IsAssignableFrom(type)) return existing;
                if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (e.ValueKind != JsonValueKind.Array) return existing;
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ReadValue(item, element, null, resolver));
                    if (!type.IsArray) return list;
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
                if (e.ValueKind != JsonValueKind.Object) return existing ?? (Cloner.IsSerializableType(type) ? Cloner.New(type) : null);
                object target = existing ?? Cloner.New(type);
                ReadInto(e, target, type, resolver);
                return target;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is InvalidOperationException || ex is ArgumentException)
            {
                return existing;
            }
        }
    }
}
