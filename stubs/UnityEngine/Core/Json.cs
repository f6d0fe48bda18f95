// Stand-in for the Unity engine (UnityEngine.JsonUtility): Unity's rules on top of System.Text.Json. Public and
// [SerializeField] fields are written (no properties), nested types must be [Serializable], enums are numbers,
// keys missing from the text leave fields as they are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType) chain.Insert(0, k);
            foreach (Type k in chain)
                foreach (FieldInfo f in k.GetFields(Cloner.Fields))
                    if (Cloner.IsSerialized(f) && Cloner.IsSerializableType(f.FieldType) && !typeof(Object).IsAssignableFrom(f.FieldType)) yield return f;
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(w, obj);
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        // Unity writes no nulls: a null string is "", a null list [], a null object its defaults.
        static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                w.WriteStartArray();
                if (v != null) foreach (object e in (IList)v) Write(w, e, Element(t));
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t, true));
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // Types derived from UnityEngine.Object are created here too; Unity's FromJson rejects
            // them with an ArgumentException, and only FromJsonOverwrite fills them.
            object obj = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, obj);
            return (T)obj;
        }

        // FromJson<T> of a struct goes through a boxed copy, which this fills in place.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                Fill(doc.RootElement, objectToOverwrite);
            }
        }

        static void Fill(JsonElement e, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out JsonElement v) && Read(v, f.FieldType, f.GetValue(target), out object r))
                    f.SetValue(target, r);
        }

        // False when the value does not fit the field's type (the field is then left alone).
        static bool Read(JsonElement e, Type t, object current, out object r)
        {
            r = null;
            switch (e.ValueKind)
            {
                case JsonValueKind.String when t == typeof(string): r = e.GetString(); return true;
                case JsonValueKind.True:
                case JsonValueKind.False: if (t != typeof(bool)) return false; r = e.GetBoolean(); return true;
                case JsonValueKind.Number:
                    if (t.IsEnum) { r = Enum.ToObject(t, e.GetInt64()); return true; }
                    if (!t.IsPrimitive || t == typeof(bool) || t == typeof(char)) return false;
                    if (t == typeof(ulong) && e.TryGetUInt64(out ulong u)) { r = u; return true; }
                    r = e.TryGetInt64(out long l) && t != typeof(float) && t != typeof(double) ? Convert.ChangeType(l, t) : Convert.ChangeType(e.GetDouble(), t);
                    return true;
                case JsonValueKind.Array when t.IsArray || typeof(IList).IsAssignableFrom(t):
                    Type et = Element(t);
                    var items = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray())
                        items.Add(Read(x, et, null, out object o) ? o : et.IsValueType ? Activator.CreateInstance(et) : null);
                    IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                    for (int i = 0; i < items.Count; i++) { if (t.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                    r = list;
                    return true;
                case JsonValueKind.Object when !t.IsPrimitive && t != typeof(string) && !t.IsArray && !typeof(IList).IsAssignableFrom(t):
                    r = current ?? Activator.CreateInstance(t, true);
                    Fill(e, r);
                    return true;
                default: return false;
            }
        }
    }
}
