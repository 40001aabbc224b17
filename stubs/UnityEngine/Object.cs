// Stand-in for UnityEngine.Object: identity, Unity's "== null" for destroyed objects, Destroy, Instantiate and the
// scene searches. Part of the engine stand-in (see README); not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName = string.Empty;
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value ?? string.Empty;

        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        /// <summary>
        /// Gives the short type name, such as "Cube (GameObject)". Unity prints the type with its
        /// namespace, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.sceneHandle = Scene.DontDestroyHandle;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            T copy = Instantiate(original, parent, true);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();

        static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        yield return c;
            }
            foreach (ScriptableObject so in ScriptableObject.live)
                if (type.IsInstanceOfType(so) && !so.destroyed)
                    yield return so;
        }
    }

    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> live = new List<ScriptableObject>();

        public ScriptableObject()
        {
            live.Add(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var so = new T();
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }

    /// <summary>A text file from the resources folder or a bundle.</summary>
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty)) { }
        public TextAsset(byte[] bytes) { data = bytes; }

        public string text => System.Text.Encoding.UTF8.GetString(data);
    }
}
