// Instantiate for the engine stand-in (not a Unity type): clones a GameObject tree with its components, copying
// what Unity serializes (public and [SerializeField] fields of serializable types; every field of the stand-ins'
// own components), and points references inside the tree at the clones. Awake/OnEnable run once it is whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = Engine.Build(() =>
            {
                GameObject copy = CloneTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.transform.SetParent(parent, worldPositionStays);
                return copy;
            });
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            map[source] = copy;
            if (source.transform is RectTransform)
                copy.AddComponent(typeof(RectTransform));
            copy.transform.CopyFrom(source.transform, false);
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)).ToArray())
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                    ((Behaviour)clone).SetEnabledSilently(b.enabled);
                copy.Attach(clone);
                Engine.ComponentAdded(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children.ToArray())
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            if (!source.activeSelf)
                copy.SetActive(false);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Serialization.Fields(from.GetType(), true))
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null plain [Serializable] class field stays null in the clone here, whereas
                // Unity's serializer gives such a field a new empty instance.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    Array a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        a.SetValue(Copy(array.GetValue(i), map, depth), i);
                    return a;
                case IList list when value.GetType().IsGenericType:
                    var l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        l.Add(Copy(item, map, depth));
                    return l;
            }
            Type t = value.GetType();
            // A struct is reused as it stands, so an engine object referenced inside it still
            // points into the original tree, whereas Unity also redirects references in serialized
            // structs to the clones.
            if (t.IsValueType || depth > 10 || !Serialization.IsPlainClass(t))
                return value;
            object copy = Activator.CreateInstance(t, true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }

    /// <summary>Which fields Unity serializes; the stand-ins' own component fields all count.</summary>
    internal static class Serialization
    {
        static readonly Assembly Stubs = typeof(Serialization).Assembly;

        internal static IEnumerable<FieldInfo> Fields(Type type, bool standInsWhole)
        {
            if (type.Namespace?.StartsWith("System") == true)
                yield break;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (standInsWhole && t.Assembly == Stubs || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                        yield return f;
                }
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>A [Serializable] class that is not an engine object or a collection.</summary>
        internal static bool IsPlainClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) &&
            !typeof(IEnumerable).IsAssignableFrom(t) && !t.IsAbstract;

        /// <summary>
        /// A list or array whose elements are lists or arrays counts here, whereas Unity does not
        /// serialize nested containers and leaves such a field at its default in the clone.
        /// </summary>
        internal static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
            t.IsValueType && t.Assembly == Stubs ||
            t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()) ||
            IsList(t) && Serializable(t.GetGenericArguments()[0]) ||
            t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
    }
}
