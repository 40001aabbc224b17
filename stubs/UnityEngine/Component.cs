// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lookups through the owner GameObject,
// enabling, coroutines and Invoke. Part of the engine stand-in (see README); not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get { return go.tag; } set { go.tag = value; } }
        internal override string GetName() => go?.name ?? string.Empty;
        internal override void SetName(string value) { if (go != null) go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public bool CompareTag(string value) => go.CompareTag(value);
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                    return;
                bool before = isActiveAndEnabled;
                enabledField = value;
                Engine.BehaviourEnabledChanged(this, before);
            }
        }

        internal void SetEnabledSilently(bool value) => enabledField = value;

        public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Engine.Invocation> invocations = new List<Engine.Invocation>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            Engine.StartRoutine(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                co.Stop();
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        /// <summary>
        /// The method name is not checked here, and a name with no matching method is later skipped
        /// without a word by Engine.Send, while Unity logs an error for it.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invocations.Add(new Engine.Invocation { method = methodName, due = Time.time + time, rate = repeatRate });

        public void CancelInvoke() => invocations.Clear();
        public void CancelInvoke(string methodName) => invocations.RemoveAll(i => i.method == methodName);
    }
}
