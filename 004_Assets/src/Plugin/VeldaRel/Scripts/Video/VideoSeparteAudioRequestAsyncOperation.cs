/*
 * A minimal custom yield instruction. While a coroutine waits on it, each keepWaiting check first
 * calls update, and the coroutine resumes once isDone is true. done sets progress to 1, marks the
 * operation finished and raises completed.
 */
using System;
using UnityEngine;

namespace Vision.Video
{
    public abstract class AsyncOperation : CustomYieldInstruction
    {
        public override bool keepWaiting
        {
            get
            {
                update();
                return !isDone;
            }
        }

        public bool isDone { get; protected set; }

        public float progress { get; protected set; }


        public event System.Action completed;

        protected virtual void update()
        { }

        protected void done()
        {
            progress = 1f;
            isDone = true;
            if (completed != null) completed();
        }
    }

    public class VideoSeparateAudioRequestAsyncOperation : AsyncOperation
    {
        /// <summary>
        /// VideoSeparateAudioRequest calls this from its worker thread, so completed handlers run
        /// on that thread.
        /// </summary>
        internal void Done()
        {
            this.done();
        }
    }
}
