// The engine stand-in's frame loop and the host's handle on it (not a Unity type): object registry, MonoBehaviour
// messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit), coroutines,
// Invoke, delayed Destroy and simulated time. The host and the tests call Step/Run; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Simulated seconds per frame.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Application.persistentDataPath: the GAME_DATA_DIR setting, or a folder under the user's data.</summary>
        public static string DataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "soroban-game");

        /// <summary>Every line Debug writes, with its type; the host prints them.</summary>
        public static event Action<LogType, string> Logged;
        /// <summary>Errors and exceptions logged since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Runs once a frame after the coroutines: stand-ins that move with time (tweens, animators).</summary>
        public static event Action Updating;

        internal static bool buildingAsset;
        internal static Scene activeScene = new Scene(1, string.Empty, -1);

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static int suspended;

        internal sealed class Invocation
        {
            public string method;
            public float due, rate;
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime)
                Step();
        }

        /// <summary>One frame: scene loads, Start, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy.</summary>
        public static void Step()
        {
            // Every frame lasts exactly FrameTime of simulated time, so Time.deltaTime never
            // varies with load as it does in Unity.
            Time.Advance(FrameTime);
            SceneManager.ProcessLoads();
            // Start and every other message go to behaviours in the order they were added; Unity's
            // script execution order settings have no effect here.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            // No FixedUpdate or physics messages are ever sent in a frame, unlike Unity, which
            // runs them on a fixed timestep.
            ForEachActive("Update");
            foreach (MonoBehaviour mb in behaviours.ToArray())
                foreach (Invocation inv in mb.invocations.ToArray())
                    if (!mb.destroyed && Time.time >= inv.due && mb.invocations.Contains(inv))
                    {
                        if (inv.rate < 0)
                            mb.invocations.Remove(inv);
                        else
                            inv.due += Math.Max(inv.rate, FrameTime);
                        Send(mb, inv.method);
                    }
            ResumeRoutines(false);
            Updating?.Invoke();
            ForEachActive("LateUpdate");
            ResumeRoutines(true);
            foreach (var entry in destroyQueue.ToArray())
                if (Time.time >= entry.Value)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            Input.EndFrame();
        }

        static void ForEachActive(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled)
                    Send(mb, message);
        }

        /// <summary>Destroys every object, clears the lists and time, so that a new run starts clean.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            foreach (ScriptableObject so in ScriptableObject.live.ToArray())
                DestroyNow(so);
            ScriptableObject.live.Clear();
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            destroyQueue.Clear();
            pending.Clear();
            suspended = 0;
            Errors.Clear();
            Time.Reset();
            PlayerPrefs.Reload();
            SceneManager.ResetScenes();
            AssetBundle.UnloadAllAssetBundles(false);
            DG.Tweening.DOTween.Clear();
            EventSystems.EventSystem.PointerHits.Clear();
            Physics.PointerHits.Clear();
        }

        /// <summary>Sends OnApplicationQuit and saves the prefs, as the player does when it closes.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent: nothing is disabled or destroyed afterwards and
            // frames can still be stepped, while Unity's player goes on to send OnDisable and
            // OnDestroy as it closes.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Builds a prefab: objects made inside are assets, outside every scene, and get no messages.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            bool outer = buildingAsset;
            buildingAsset = true;
            try { return build(); }
            finally { buildingAsset = outer; }
        }

        /// <summary>Builds objects whose Awake/OnEnable wait until the whole build is done, as in a scene load.</summary>
        public static T Build<T>(Func<T> build)
        {
            suspended++;
            try { return build(); }
            finally
            {
                if (--suspended == 0)
                {
                    GameObject[] built = pending.ToArray();
                    pending.Clear();
                    foreach (GameObject go in built)
                        if (go.Live && go.activeInHierarchy)
                            Activate(go, false);
                }
            }
        }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(go => go.Live).ToArray();

        internal static Scene SceneOf(int handle) => SceneManager.SceneOf(handle);

        internal static void Register(GameObject go)
        {
            if (go.isAsset)
                return;
            objects.Add(go);
            if (suspended > 0)
                pending.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (!(c is MonoBehaviour mb) || go.isAsset)
                return;
            behaviours.Add(mb);
            if (suspended > 0 || !go.activeInHierarchy)
                return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.isActiveAndEnabled && !mb.enabledCalled)
                Enable(mb);
        }

        static void Activate(GameObject go, bool deep)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (!go.activeInHierarchy)
                    return;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.isActiveAndEnabled && !mb.enabledCalled)
                    Enable(mb);
            }
            if (deep)
                foreach (Transform child in go.transform.children.ToArray())
                    if (child.gameObject.activeInHierarchy)
                        Activate(child.gameObject, true);
        }

        static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb.enabledCalled)
                    Disable(mb);
                mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool before)
        {
            if (!go.Live || suspended > 0 || before == go.activeInHierarchy)
                return;
            if (before)
                Deactivate(go);
            else
                Activate(go, true);
        }

        internal static void BehaviourEnabledChanged(Behaviour b, bool before)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || mb.gameObject.isAsset)
                return;
            if (!before && mb.isActiveAndEnabled && !mb.enabledCalled)
                Enable(mb);
            else if (before && !mb.isActiveAndEnabled && mb.enabledCalled)
                Disable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            mb.enabledCalled = true;
            Send(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            mb.enabledCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
                destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
                return;
            switch (obj)
            {
                case GameObject go:
                    foreach (Transform child in go.transform.children.ToArray())
                        DestroyNow(child.gameObject);
                    foreach (Component c in go.components.ToArray())
                        DestroyNow(c);
                    go.transform.parent?.children.Remove(go.transform);
                    go.destroyed = true;
                    objects.Remove(go);
                    break;
                case MonoBehaviour mb:
                    if (mb.enabledCalled)
                        Disable(mb);
                    mb.StopAllCoroutines();
                    mb.invocations.Clear();
                    if (mb.awoken)
                        Send(mb, "OnDestroy");
                    mb.destroyed = true;
                    behaviours.Remove(mb);
                    mb.gameObject.components.Remove(mb);
                    break;
                case Transform t:
                    t.destroyed = true;
                    break;
                case Component c:
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable");
                    Send(so, "OnDestroy");
                    so.destroyed = true;
                    ScriptableObject.live.Remove(so);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        /// <summary>Calls a message method (any access, inherited too) if the object has it; a coroutine method starts.</summary>
        public static void Send(object target, string message, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), message, args.Length);
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(target, args.Length == 0 ? null : args);
                // Any message method that returns an IEnumerator starts a coroutine here, Update,
                // Awake and invoked methods included; Unity runs only some messages, such as
                // Start, as coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            if (methods.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethod);
            return methods[key] = found;
        }

        internal static void StartRoutine(Coroutine co)
        {
            routines.Add(co);
            Advance(co);
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                    co.stack.Clear();
                }
                if (!moved)
                {
                    if (co.stack.Count > 0)
                        co.stack.Pop();
                    if (co.stack.Count == 0)
                        Finish(co);
                    continue;
                }
                object value = top.Current;
                if (value is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = value;
                co.waitFrame = Time.frameCount;
                co.resumeAt = value is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.Stop();
            routines.Remove(co);
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done)
                {
                    routines.Remove(co);
                    continue;
                }
                if (co.waitFor is WaitForEndOfFrame != endOfFrame)
                    continue;
                bool ready;
                switch (co.waitFor)
                {
                    case WaitForSeconds _:
                        ready = Time.time >= co.resumeAt - 1e-5f;
                        break;
                    case Coroutine other:
                        ready = other.done;
                        break;
                    case AsyncOperation op:
                        op.Poll();
                        ready = op.isDone;
                        break;
                    case WaitForEndOfFrame _:
                        ready = true;
                        break;
                    default:
                        ready = Time.frameCount > co.waitFrame;
                        break;
                }
                if (ready)
                    Advance(co);
            }
        }

        internal static void Log(LogType type, string message)
        {
            if (type == LogType.Error || type == LogType.Exception)
                Errors.Add(message);
            Logged?.Invoke(type, message);
        }
    }
}
