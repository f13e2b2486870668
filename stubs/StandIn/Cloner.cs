// Stand-in for the game engine's Instantiate: copies a whole hierarchy with the serialized fields of
// every component; references to objects inside the copy point at their copies, others stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(source, map);
            foreach (var pair in map.ToList()) CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (parent != null)
            {
                var world = source.transform.position;
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
                if (worldPositionStays) copy.transform.position = world;
            }
            Player.Adopt(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(true);
            map[source] = go;
            foreach (var component in source.components)
            {
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                c.gameObject = go;
                go.components.Add(c);
                map[component] = c;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>The fields that the engine serializes: public or [SerializeField], of serializable types.</summary>
        public static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (marked && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType)) fields.Add(f);
                }
            }
            return fieldCache[type] = fields.ToArray();
        }

        /// <summary>As the engine's serializer does, a new component's null serialized fields get empty values.</summary>
        internal static void FillNulls(object component)
        {
            foreach (var f in SerializedFields(component.GetType()))
            {
                if (f.GetValue(component) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(component, f.FieldType == typeof(string) ? "" : f.FieldType.IsArray
                    ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType, true));
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays and lists whose elements are themselves arrays or lists pass this test, but
            // the engine's serializer does not serialize such nested collections.
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            // Any generic class other than List is refused here, though the engine's serializer
            // can handle generic serializable classes.
            return t.IsSerializable && !t.IsGenericType;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(source.GetType())) f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            // Nested serializable classes are copied to any depth here, while the engine's
            // serializer stops at a depth limit.
            var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (var f in SerializedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
            return copy;
        }
    }
}
