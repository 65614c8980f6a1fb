// A small working stand-in for the JsonFx library's JsonReader and JsonWriter, written from their
// callers in src/, over System.Text.Json. Objects come back as Dictionary<string,object>, arrays as
// typed arrays where their items share a reference type (else object[]), whole numbers as int (long
// past its range), other numbers as double. Enums are written by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace JsonFx.Json
{
    /// <summary>
    /// A static class here, so only the static Deserialize calls exist; JsonFx's JsonReader can
    /// also be built as an instance on a string or reader.
    /// </summary>
    public static class JsonReader
    {
        public static object Deserialize(string json) => Deserialize<object>(json);

        public static T Deserialize<T>(string json)
        {
            using var doc = JsonDocument.Parse(json);
            return (T)Coerce(Read(doc.RootElement), typeof(T));
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var items = e.EnumerateArray().Select(Read).ToList();
                    var t = items.Count > 0 && items.All(i => i != null && i.GetType() == items[0].GetType()) && !items[0].GetType().IsValueType ? items[0].GetType() : typeof(object);
                    var arr = Array.CreateInstance(t, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int n)) return n;
                    if (e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        static object Coerce(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsArray && v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Coerce(a.GetValue(i), t.GetElementType()), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>) && v is Dictionary<string, object> src)
            {
                var r = (IDictionary)Activator.CreateInstance(t);
                foreach (var kv in src) r[kv.Key] = Coerce(kv.Value, t.GetGenericArguments()[1]);
                return r;
            }
            if (t.IsEnum && v is string s) return Enum.Parse(t, s);
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Static here, with Serialize only; JsonFx's JsonWriter can also be built as an instance over
    /// a writer or StringBuilder.
    /// </summary>
    public static class JsonWriter
    {
        public static string Serialize(object o)
        {
            var sb = new StringBuilder();
            Write(sb, o);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object o)
        {
            switch (o)
            {
                case null: sb.Append("null"); break;
                case string s: sb.Append(JsonSerializer.Serialize(s)); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case Enum e: sb.Append(JsonSerializer.Serialize(e.ToString())); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case IConvertible c when o.GetType().IsPrimitive || o is decimal: sb.Append(c.ToString(CultureInfo.InvariantCulture)); break;
                case IDictionary dict:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry kv in dict)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        sb.Append(JsonSerializer.Serialize(kv.Key.ToString())).Append(':');
                        Write(sb, kv.Value);
                    }
                    sb.Append('}');
                    break;
                case IEnumerable list:
                    sb.Append('[');
                    bool f1 = true;
                    foreach (var item in list) { if (!f1) sb.Append(','); f1 = false; Write(sb, item); }
                    sb.Append(']');
                    break;
                default:
                    var d2 = new Dictionary<string, object>();
                    foreach (var fi in o.GetType().GetFields()) if (!fi.IsStatic) d2[fi.Name] = fi.GetValue(o);
                    foreach (var pi in o.GetType().GetProperties()) if (pi.CanRead && pi.GetIndexParameters().Length == 0) d2[pi.Name] = pi.GetValue(o);
                    Write(sb, d2);
                    break;
            }
        }
    }
}
