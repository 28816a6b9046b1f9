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
        static Runner runner;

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

        /// <summary>
        /// 排入队列，在下一帧开始运行（可从其他线程调用）
        /// </summary>
        /// <returns>排入的协程</returns>
        public static IEnumerator PushCoroutine(IEnumerator routine)
        {
            lock (pushed)
                pushed.Enqueue(routine);
            if (!runner)
                _ = Host;
            return routine;
        }

        /// <summary>
        /// 立即开始运行协程（主线程）
        /// </summary>
        public static void Run(IEnumerator routine)
        {
            Host.StartCoroutine(routine);
        }

        /// <summary>
        /// 若干秒后在主线程执行
        /// </summary>
        public static void DoInLater(System.Action action, float seconds)
        {
            Run(Later(action, seconds));
        }

        static IEnumerator Later(System.Action action, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        class Runner : MonoBehaviour
        {
            void Update()
            {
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
