// Stands in for Unity's engine (no rendering): coroutine yield instructions and asynchronous operations.
// The frame loop (Engine.cs) resumes coroutines; see EngineHost for the order of a frame.
// For other parts of this stand-in: an AsyncOperation subclass reports with SetProgress(float) and SetDone(),
// both callable from any thread; `completed` always fires on the main thread (at once there, else at the next frame).
using System;
using System.Collections;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>Handle of a running coroutine (StartCoroutine); yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal Engine.Wait wait;
        internal double waitUntil;
        internal int waitFrame;
        internal object waitObject;
        internal int phaseStamp;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.routine = routine; this.methodName = methodName;
            stack.Push(routine);
        }
    }

    /// <summary>Resumes once Time.time (scaled) has advanced by the given seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>As in Unity: an IEnumerator whose MoveNext is keepWaiting, so a coroutine yielding it waits frame by frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_Unscaled + waitTime;
                if (Time.s_Unscaled + 1e-5 < m_Until) return true;
                m_Until = -1;
                return false;
            }
        }
        public override void Reset() { m_Until = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>An operation that completes later; a coroutine yielding it resumes once isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile float m_Progress;
        volatile bool m_Done;
        int m_Completing;
        Action<AsyncOperation> m_Completed;

        public AsyncOperation() { }

        public bool isDone => m_Done;
        public float progress => m_Progress;
        public int priority { get; set; }
        /// <summary>Scene loads stop at progress 0.9 while this is false.</summary>
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>As in Unity, a handler added after completion is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done && Volatile.Read(ref m_Completing) == 2) Engine.Protect(() => value?.Invoke(this), null); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        protected internal void SetProgress(float value) { m_Progress = value; }

        /// <summary>Marks the operation done (progress 1) and fires `completed` on the main thread. Any thread may call it.</summary>
        protected internal void SetDone()
        {
            if (Interlocked.CompareExchange(ref m_Completing, 1, 0) != 0) return;
            m_Progress = 1f;
            m_Done = true;
            Engine.RunOnMainThread(() =>
            {
                Volatile.Write(ref m_Completing, 2);
                var handlers = m_Completed; m_Completed = null;
                if (handlers != null) Engine.Protect(() => handlers(this), null);
            });
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle => m_Bundle;
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal Object[] m_All = new Object[0];
        public new Object asset => m_Asset;
        public Object[] allAssets => m_All;
    }
}
