// Part of the engine stand-in: which fields the engine serializes, and the deep clone behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields, not readonly, [NonSerialized], delegates or dictionaries; base types too.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            List<FieldInfo> found = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && IsSerializable(f.FieldType))
                    {
                        found.Add(f);
                    }
                }
            }
            fields = found.ToArray();
            cache[type] = fields;
            return fields;
        }

        private static bool IsSerializable(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer)
            {
                return false;
            }
            // Arrays and List<T> recurse into their element type, so T[][] and List<List<T>> count
            // as serializable here, while Unity does not serialize nested arrays or lists.
            if (type.IsArray)
            {
                return IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
            }
            // Any struct passes here, while Unity serializes a custom struct only when it is
            // marked [Serializable]. So a plain struct field is copied by this stub but dropped by
            // the engine.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || typeof(Object).IsAssignableFrom(type) || type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false);
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original)
        {
            switch (original)
            {
                case GameObject go:
                    return CloneHierarchy(go);
                case Component component:
                    CloneHierarchy(component.gameObject, out Dictionary<object, object> map);
                    return (Object)map[component];
                case null:
                    throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Object clone = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, clone, new Dictionary<object, object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject original)
        {
            return CloneHierarchy(original, out Dictionary<object, object> map);
        }

        private static GameObject CloneHierarchy(GameObject original, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> created = new List<GameObject>();
            GameObject root = CreateCopies(original, null, map, created);
            root.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, pair.Value, map);
                }
            }
            foreach (GameObject go in created)
            {
                World.Register(go);
            }
            World.RefreshSubtree(root);
            return root;
        }

        private static GameObject CreateCopies(GameObject source, Transform parent, Dictionary<object, object> map, List<GameObject> created)
        {
            GameObject copy = new GameObject(source.name, false);
            created.Add(copy);
            map[source] = copy;
            if (source.transform is RectTransform sourceRect)
            {
                copy.MakeRect();
                ((RectTransform)copy.transform).sizeDelta = sourceRect.sizeDelta;
            }
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.layer = source.layer;
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            if ((object)parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            foreach (Component c in source.Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (c is Behaviour b && !b.enabled)
                {
                    ((Behaviour)cc).enabled = false;
                }
                map[c] = cc;
            }
            foreach (Transform child in source.transform.Children)
            {
                CreateCopies(child.gameObject, copy.transform, map, created);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serialization.SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null stays null in the clone here, unlike Unity, whose serializer gives a null
            // array or List<T> field an empty one and a null [Serializable] class field a new
            // instance.
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            object clone = type.IsValueType ? value : CreateInstance(type);
            CopyFields(value, clone, map);
            return clone;
        }

        private static object CreateInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
