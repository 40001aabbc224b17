// Stand-in for Unity's coroutine types: Coroutine, the yield instructions and AsyncOperation. The frame loop
// (Engine.Step) resumes them. Part of the engine stand-in (see README); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int waitFrame;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    /// <summary>An operation that finishes later; the frame loop polls it once per frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool finished;
        public event Action<AsyncOperation> completed;

        public bool allowSceneActivation { get; set; } = true;
        public virtual bool isDone => finished;

        /// <summary>Called by the frame loop while a coroutine waits on it; work that runs elsewhere ends here.</summary>
        internal virtual void Poll() { }

        internal void Finish()
        {
            finished = true;
            completed?.Invoke(this);
        }
    }
}
