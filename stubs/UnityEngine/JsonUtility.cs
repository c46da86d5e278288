// Stand-in for UnityEngine.JsonUtility: the fields Unity serializes, written and read as JSON (enums as numbers).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int maxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null) { return ""; }
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream)) { writeObject(w, obj, obj.GetType(), 0); }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// Any T is created and filled here, while Unity's FromJson throws for types derived from
        /// UnityEngine.Object, such as a MonoBehaviour.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            object obj = SerializedData.NewInstance(typeof(T));
            using (JsonDocument doc = JsonDocument.Parse(json)) { populate(obj, doc.RootElement); }
            return (T)obj;
        }

        // A null class is written as one with its default values, as Unity does.
        static void writeObject(Utf8JsonWriter w, object obj, Type t, int depth)
        {
            w.WriteStartObject();
            if (obj == null && depth <= maxDepth) { obj = SerializedData.NewInstance(t); }
            if (obj != null)
            {
                foreach (FieldInfo f in SerializedData.Fields(t, false))
                {
                    w.WritePropertyName(f.Name);
                    writeValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void writeValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            // A UnityEngine.Object field is written as null in this stub, where Unity's
            // JsonUtility writes an object holding its instanceID.
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); }
            else if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); }
            else if (t == typeof(float)) { w.WriteNumberValue((float)v); }
            else if (t == typeof(double)) { w.WriteNumberValue((double)v); }
            else if (t.IsPrimitive || t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); }
            else if (typeof(Object).IsAssignableFrom(t)) { w.WriteNullValue(); }
            else if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) { foreach (object x in (IList)v) { writeValue(w, x, e, depth); } }
                w.WriteEndArray();
            }
            else { writeObject(w, v, t, depth); }
        }

        static void populate(object obj, JsonElement e)
        {
            foreach (FieldInfo f in SerializedData.Fields(obj.GetType(), false))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v) && v.ValueKind != JsonValueKind.Null) { f.SetValue(obj, read(v, f.FieldType)); }
            }
        }

        static object read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) { return null; }
            if (t == typeof(string)) { return e.GetString(); }
            if (t == typeof(bool)) { return e.GetBoolean(); }
            if (t == typeof(float)) { return e.GetSingle(); }
            if (t == typeof(double)) { return e.GetDouble(); }
            if (t.IsEnum) { return Enum.ToObject(t, e.GetInt64()); }
            if (t.IsPrimitive) { return Convert.ChangeType(e.GetInt64(), t); }
            if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList r = t.IsArray ? Array.CreateInstance(et, e.GetArrayLength()) : (IList)SerializedData.NewInstance(t);
                int i = 0;
                foreach (JsonElement x in e.EnumerateArray())
                {
                    if (t.IsArray) { r[i++] = read(x, et); } else { r.Add(read(x, et)); }
                }
                return r;
            }
            object obj = SerializedData.NewInstance(t);
            populate(obj, e);
            return obj;
        }
    }
}
