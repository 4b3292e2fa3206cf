// Stand-in for Unity's engine (UnityEngine.JsonUtility): JSON of the fields Unity serializes (public or
// [SerializeField], not [NonSerialized]): numbers, bools, strings, enums as numbers, arrays, List<>,
// nested [Serializable] classes and structs. Other fields are left out, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            // Fields that hold an engine Object are left out here, whereas Unity writes such a
            // reference as an instance ID.
            using (var w = new Utf8JsonWriter(stream)) WriteObject(w, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            using var doc = JsonDocument.Parse(json);
            // A root JSON array, string or number is read here as that type, whereas Unity throws
            // because the JSON must represent an object.
            return (T)Read(doc.RootElement, typeof(T));
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var all = new List<FieldInfo>();
            for (; t != null && t != typeof(object); t = t.BaseType)
                all.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))
                        && !f.IsInitOnly && Serializable(f.FieldType)));
            return all;
        }

        // As Unity does, a class without a parameterless constructor is made without running one.
        static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            // Arrays and lists whose elements are themselves arrays or lists pass here, since the
            // test recurses, whereas Unity never serializes such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
            return !t.IsGenericType && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(t) && t.Namespace != "System";
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(t.IsEnum ? Convert.ToInt64(v) : v));
            else if (t.IsArray || IsList(t))
            {
                var el = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, item, el);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? New(t));
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.Null ? null : e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(e.GetDouble(), t);
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDecimal(), t);
            if (t.IsArray || IsList(t))
            {
                var el = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(el));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var item in e.EnumerateArray()) list.Add(Read(item, el));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(el, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            var obj = New(t);
            if (e.ValueKind == JsonValueKind.Object)
                foreach (var f in Fields(t))
                    if (e.TryGetProperty(f.Name, out var fe)) f.SetValue(obj, Read(fe, f.FieldType));
            return obj;
        }
    }
}
