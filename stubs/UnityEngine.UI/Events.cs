// Stand-in for UnityEngine.Events: UnityAction and UnityEvent/UnityEvent<T>. Listeners added from code are runtime
// state that Instantiate does not copy; persistent calls (what the inspector wires: a target object and a method
// name) are serialized, so a clone calls its own copy of the target. Part of the UI stand-in (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Host: wires the event to a method of a scene object, as the inspector does.</summary>
        public void AddPersistentListener(Object target, string method) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, method = method });

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                if (call.target != null)
                    Engine.Send(call.target, call.method, Engine.FindMethod(call.target.GetType(), call.method, args.Length) == null ? new object[0] : args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokePersistent(arg0);
    }
}
