/*
 * Runs a build step on the thread pool and exposes progress and isDone for polling.
 */
using System;
using System.Threading.Tasks;

namespace CalraRio.Compiler
{
    /// <summary>后台编译/打包任务的进度</summary>
    public class CompileOperation
    {
        public bool isDone { get; private set; }
        public float progress { get; internal set; }

        internal static CompileOperation Run(Action<CompileOperation> work, Action<Exception> onError)
        {
            var op = new CompileOperation();
            Task.Run(() =>
            {
                // progress is set to 1 only on success; on an exception, onError runs on the
                // worker thread and isDone is still set.
                try { work(op); op.progress = 1f; }
                catch (Exception e) { onError?.Invoke(e); }
                op.isDone = true;
            });
            return op;
        }
    }
}
