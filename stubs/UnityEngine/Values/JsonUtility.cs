// Stand-in for Unity's JsonUtility: Unity's serializer rules (declared field types, enums as numbers, no nulls) over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            var ms = new MemoryStream();
            // Output is always compact: Unity's ToJson(obj, prettyPrint) overload for indented
            // text is not offered here.
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(w, obj, obj.GetType(), 0);
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            // Malformed text throws System.Text.Json's JsonException here, where Unity throws an
            // ArgumentException that reports the parse error.
            using var doc = JsonDocument.Parse(json);
            return (T)ReadValue(doc.RootElement, typeof(T), null, 0);
        }

        // Serialized fields (public or [SerializeField]; not [NonSerialized], readonly or delegates), base class first.
        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var c in chain)
            {
                foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static Type Elem(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool Plain(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum;

        static bool IsClass(Type t) => !Plain(t) && Elem(t) == null && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        static bool Supported(Type t)
        {
            var e = Elem(t);
            return e != null ? Elem(e) == null && (Plain(e) || IsClass(e)) : Plain(t) || IsClass(t);
        }

        // A list or array of type t (element type e) read item by item from a JSON array.
        internal static object Seq(JsonElement j, Type t, Type e, Func<JsonElement, object> read)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
            if (j.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in j.EnumerateArray())
                {
                    list.Add(read(item));
                }
            }
            if (!t.IsArray)
            {
                return list;
            }
            var arr = Array.CreateInstance(e, list.Count);
            list.CopyTo(arr, 0);
            return arr;
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void WriteObject(Utf8JsonWriter w, object o, Type t, int depth)
        {
            w.WriteStartObject();
            if (o == null && depth <= MaxDepth)
            {
                o = Create(t);
            }
            if (o != null)
            {
                foreach (var f in Fields(t))
                {
                    if (Supported(f.FieldType))
                    {
                        w.WritePropertyName(f.Name);
                        Write(w, f.GetValue(o), f.FieldType, depth + 1);
                    }
                }
            }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            var e = Elem(t);
            if (t == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (t == typeof(float))
            {
                w.WriteNumberValue((float)v);
            }
            else if (t == typeof(double))
            {
                w.WriteNumberValue((double)v);
            }
            else if (t == typeof(ulong))
            {
                w.WriteNumberValue((ulong)v);
            }
            else if (Plain(t))
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (e != null)
            {
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (var item in (IList)v)
                    {
                        Write(w, item, e, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, v, t, depth);
            }
        }

        internal static object ReadValue(JsonElement j, Type t, object cur, int depth)
        {
            var k = j.ValueKind;
            var e = Elem(t);
            if (t == typeof(string))
            {
                return k == JsonValueKind.String ? j.GetString() : k == JsonValueKind.Number ? j.GetRawText() : cur;
            }
            if (t == typeof(bool))
            {
                return k == JsonValueKind.True || k == JsonValueKind.False ? j.GetBoolean() : k == JsonValueKind.Number ? j.GetDouble() != 0 : cur;
            }
            if (Plain(t))
            {
                if (k != JsonValueKind.Number)
                {
                    return cur;
                }
                var n = j.TryGetInt64(out var l) ? l : (object)j.GetDouble();
                return t.IsEnum ? Enum.ToObject(t, Convert.ToInt64(n)) : Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
            }
            if (e != null)
            {
                return Seq(j, t, e, item => ReadValue(item, e, e == typeof(string) ? "" : Plain(e) ? Activator.CreateInstance(e) : null, depth + 1));
            }
            if (depth > MaxDepth)
            {
                return cur;
            }
            var o = cur ?? Create(t);
            foreach (var f in Fields(t))
            {
                if (!Supported(f.FieldType))
                {
                    continue;
                }
                var v = f.GetValue(o);
                if (k == JsonValueKind.Object && j.TryGetProperty(f.Name, out var p))
                {
                    f.SetValue(o, ReadValue(p, f.FieldType, v, depth + 1));
                }
                else if (v == null && !Plain(f.FieldType) && depth < MaxDepth)
                {
                    f.SetValue(o, ReadValue(default, f.FieldType, null, depth + 1));
                }
            }
            return o;
        }
    }
}
