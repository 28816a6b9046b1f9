/*
 * Lets any thread hand coroutines and actions to one persistent Runner object, which drains both
 * queues in its Update on the main thread. Pushing only enqueues under a lock. The host GameObject
 * is created lazily and only from the main thread, because Unity objects must be made there. Init
 * records the main thread after the first scene loads and Runner refreshes it every frame, so
 * before that no push creates the host.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalraRio.Unity
{
    /// <summary>
    /// 在常驻对象上运行协程，静态类、普通类与其他线程都可以使用
    /// </summary>
    public static class CoroutineHelper
    {
        static readonly Queue<IEnumerator> pushed = new Queue<IEnumerator>();
        static readonly Queue<System.Action> jobs = new Queue<System.Action>();
        static Runner runner;
        static System.Threading.Thread mainThread;

        /// <summary>
        /// Unity's overloaded bool test makes a destroyed runner count as missing, so a new host is
        /// built and marked to survive scene loads.
        /// </summary>
        static Runner Host
        {
            get
            {
                if (!runner)
                {
                    var go = new GameObject("[CoroutineHelper]");
                    Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<Runner>();
                }
                return runner;
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Init()
        {
            mainThread = System.Threading.Thread.CurrentThread;
            _ = Host;
        }

        /// <summary>
        /// 排入队列，在下一帧开始运行（可从其他线程调用）
        /// </summary>
        /// <returns>排入的协程</returns>
        public static IEnumerator PushCoroutine(IEnumerator routine)
        {
            lock (pushed)
                pushed.Enqueue(routine);
            // Off the main thread this only enqueues; the routine waits until a host exists and
            // updates.
            if (!runner && System.Threading.Thread.CurrentThread == mainThread)
                _ = Host;
            return routine;
        }

        /// <summary>
        /// 排入队列，在下一帧由主线程执行（可从其他线程调用）
        /// </summary>
        public static void PushJob(System.Action job)
        {
            lock (jobs)
                jobs.Enqueue(job);
            if (!runner && System.Threading.Thread.CurrentThread == mainThread)
                _ = Host;
        }

        /// <summary>
        /// 在主线程上执行：已在主线程时立即执行，否则排入队列（调用的线程可等待其完成）
        /// </summary>
        public static void PushJobImmediately(System.Action job)
        {
            // On the main thread the job runs synchronously, before this method returns.
            if (System.Threading.Thread.CurrentThread == mainThread)
                job();
            else
                PushJob(job);
        }

        /// <summary>
        /// 停止排入或运行中的协程
        /// </summary>
        public static void Kill(IEnumerator routine)
        {
            if (routine == null)
                return;
            lock (pushed)
            {
                // Copies the queue, drops the first occurrence and rebuilds the queue in the
                // original order, because Queue cannot remove an arbitrary item.
                var rest = new List<IEnumerator>(pushed);
                if (rest.Remove(routine))
                {
                    pushed.Clear();
                    rest.ForEach(pushed.Enqueue);
                }
            }
            // A routine the runner has already started is stopped there as well.
            if (runner)
                runner.StopCoroutine(routine);
        }

        /// <summary>
        /// 立即开始运行协程（主线程）
        /// </summary>
        public static void Run(IEnumerator routine)
        {
            Host.StartCoroutine(routine);
        }

        /// <summary>
        /// 若干秒后（不给出时为下一帧）在主线程执行（可从其他线程调用）
        /// </summary>
        public static void DoInLater(System.Action action, float seconds = 0)
        {
            PushCoroutine(Later(action, seconds));
        }

        static IEnumerator Later(System.Action action, float seconds)
        {
            // With zero or negative seconds the action runs in the same step in which the runner
            // starts the coroutine.
            if (seconds > 0)
                yield return new WaitForSeconds(seconds);
            action();
        }

        class Runner : MonoBehaviour
        {
            void Update()
            {
                mainThread = System.Threading.Thread.CurrentThread;
                while (true)
                {
                    System.Action job;
                    // Each job is dequeued under the lock but run outside it, so a job may push
                    // further jobs without deadlock; those also run in this loop before any
                    // coroutine starts.
                    lock (jobs)
                    {
                        if (jobs.Count == 0)
                            break;
                        job = jobs.Dequeue();
                    }
                    job();
                }
                while (true)
                {
                    IEnumerator routine;
                    lock (pushed)
                    {
                        if (pushed.Count == 0)
                            return;
                        routine = pushed.Dequeue();
                    }
                    StartCoroutine(routine);
                }
            }
        }
    }
}
