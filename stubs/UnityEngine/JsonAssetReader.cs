// Part of the engine stand-in: fills an asset's serialized fields from JSON with the engine's rules (behind Resources.Load).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class JsonAssetReader
    {
        // A new asset of the given type; its name is defaultName unless the JSON has "name".
        internal static Object ReadAsset(string json, Type type, string defaultName)
        {
            JObject root;
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                root = JObject.Load(reader);
            }
            Object asset = (Object)Read(root, type, null);
            if (root["name"] == null)
            {
                asset.name = defaultName;
            }
            return asset;
        }

        // The value of a field of the declared type; existing is the field's current value (kept for nested plain objects).
        private static object Read(JToken token, Type type, object existing)
        {
            if (token.Type == JTokenType.Null)
            {
                // JSON null leaves a class-typed field null, while Unity's serializer fills a
                // plain serializable class field with a new instance.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return (string)token;
            }
            if (type.IsEnum)
            {
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (long)token);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return token.ToObject(type);
            }
            if (token.Type == JTokenType.String && typeof(Object).IsAssignableFrom(type))
            {
                if (type == typeof(Sprite))
                {
                    return Sprite.Placeholder((string)token);
                }
                return type == typeof(Texture) || type == typeof(Texture2D) ? Texture2D.Placeholder((string)token) : null;
            }
            if (token is JArray array)
            {
                if (type.IsArray)
                {
                    Array items = Array.CreateInstance(type.GetElementType(), array.Count);
                    for (int i = 0; i < array.Count; i++)
                    {
                        items.SetValue(Read(array[i], type.GetElementType(), null), i);
                    }
                    return items;
                }
                IList list = (IList)Activator.CreateInstance(type);
                Type itemType = type.GetGenericArguments()[0];
                foreach (JToken item in array)
                {
                    list.Add(Read(item, itemType, null));
                }
                return list;
            }
            if (token is JObject obj)
            {
                Type actual = obj["$type"] == null ? type : typeof(JsonAssetReader).Assembly.GetType((string)obj["$type"], true);
                bool reuse = existing != null && existing.GetType() == actual && !(existing is Object);
                object target = reuse ? existing : CreateInstance(actual);
                Populate(target, obj);
                return target;
            }
            return token.ToObject(type);
        }

        private static void Populate(object target, JObject obj)
        {
            foreach (FieldInfo field in Serialization.SerializedFields(target.GetType()))
            {
                if (obj.TryGetValue(field.Name, out JToken value))
                {
                    field.SetValue(target, Read(value, field.FieldType, field.GetValue(target)));
                }
            }
            if (target is Object asset && obj["name"] != null)
            {
                asset.name = (string)obj["name"];
            }
        }

        private static object CreateInstance(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null || type.IsValueType ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
