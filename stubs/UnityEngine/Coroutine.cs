// Stand-in for Unity's Coroutine and yield instructions (engine not rebuilt; see README "Stand-ins").
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, waitEndOfFrame;
        internal int resumeFrame;
        internal double waitTime;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Base of async operations a coroutine can wait on (UnityWebRequest etc.): done when isDone is true.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
        public virtual float progress => isDone ? 1f : 0f;
    }

    // A nested IEnumerator: the coroutine waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly System.Func<bool> predicate;
        public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
}
