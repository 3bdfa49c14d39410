// Stand-in for Unity's engine (UnityEngine.JsonUtility): public and [SerializeField] fields, enums
// as numbers, arrays and lists, nested serializable classes and structs (Rect, Vector2...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false)
            => Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver() });

        public static T FromJson<T>(string json) => (T)Read(JsonNode.Parse(json), typeof(T));

        /// <summary>
        /// Fields are taken whatever their type, and readonly ones are kept, whereas Unity skips
        /// readonly fields and fields whose class is not marked [Serializable].
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type type) => type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)));

        static JsonNode Write(object value, Type type)
        {
            // A null class field becomes JSON null here, where Unity writes a default instance.
            if (value == null) return type == typeof(string) ? JsonValue.Create("") : null;
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
            if (type.IsPrimitive || type == typeof(string)) return JsonValue.Create(value);
            if (value is IList list)
            {
                var array = new JsonArray();
                foreach (object item in list) array.Add(Write(item, ElementType(type)));
                return array;
            }
            var node = new JsonObject();
            foreach (FieldInfo f in Fields(type)) node[f.Name] = Write(f.GetValue(value), f.FieldType);
            return node;
        }

        static object Read(JsonNode node, Type type)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<long>());
            if (type.IsPrimitive || type == typeof(string)) return node.Deserialize(type);
            if (node is JsonArray array)
            {
                Type element = ElementType(type);
                Array items = Array.CreateInstance(element, array.Count);
                for (int i = 0; i < array.Count; i++) items.SetValue(Read(array[i], element), i);
                if (type.IsArray) return items;
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            object obj = type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in Fields(type))
                if (((JsonObject)node).TryGetPropertyValue(f.Name, out JsonNode value)) f.SetValue(obj, Read(value, f.FieldType));
            return obj;
        }

        static Type ElementType(Type type) => type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
    }
}
