// Stand-in for UnityEngine.GameObject: a named node holding a Transform and components, with activation
// (Awake/OnEnable/OnDisable), tags, layers and lookups. Part of the engine stand-in (see README); not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal int sceneHandle;
        internal bool isAsset;
        bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.buildingAsset;
            sceneHandle = Engine.activeScene.handle;
            bool rect = components.Contains(typeof(RectTransform));
            Attach(rect ? new RectTransform() : new Transform());
            Engine.Register(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public Scene scene => Engine.SceneOf(transform.root.gameObject.sceneHandle);
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool Live => !isAsset && !destroyed;

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool before = activeInHierarchy;
            active = value;
            Engine.HierarchyActivationChanged(this, before);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                if (transform != null)
                {
                    t.CopyFrom(transform);
                    components.Remove(transform);
                }
                transform = t;
                components.Insert(0, t);
            }
            else
                components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                    Attach((Transform)Activator.CreateInstance(type));
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        /// <summary>
        /// Only compares the strings, so a tag that is not defined in the project simply gives
        /// false here, where Unity reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// Matches the whole name only, so a path such as "Parent/Child" finds nothing in this
        /// stub, unlike Unity's Find, which follows such a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string value) =>
            Engine.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.tag == value);
    }
}
