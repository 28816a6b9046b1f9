// Stands in for UnityEngine.Networking.UnityWebRequestAsyncOperation: the AsyncOperation SendWebRequest returns;
// its progress follows the download, and it is done (completed fires on the main thread) when the request ends.
// As in a player, whose frames take real time: while requests are in flight, each frame starts no sooner than
// EngineHost.FrameDeltaTime (wall clock) after the previous one or when a request ends, so game time (e.g. a
// coroutine's time-out) does not run ahead of the network.
using System.Diagnostics;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; Pacer.Begin(); }
        internal void Report(float p) { if (!isDone) SetProgress(p < 0 ? 0 : p > 1 ? 1 : p); }
        internal void Finish() { SetDone(); Pacer.End(); }

        static class Pacer
        {
            static readonly object signal = new object();
            static readonly Stopwatch clock = Stopwatch.StartNew();
            static int inFlight, queued;
            static long last, queuedAt;

            internal static void Begin() { Interlocked.Increment(ref inFlight); Schedule(); }
            internal static void End() { Interlocked.Decrement(ref inFlight); lock (signal) Monitor.PulseAll(signal); }

            // Runs at the start of the next frame (Engine's due operations); any thread may ask. Asked again
            // if the engine dropped it, e.g. on EngineHost.Reset.
            static void Schedule()
            {
                long now = clock.ElapsedMilliseconds;
                if (Interlocked.CompareExchange(ref queued, 1, 0) != 0 && now - Interlocked.Read(ref queuedAt) < 1000) return;
                Interlocked.Exchange(ref queuedAt, now);
                Engine.RunOnMainThread(() => Engine.CompleteNextFrame(new AsyncOperation(), Pace));
            }

            static void Pace()
            {
                Volatile.Write(ref queued, 0);
                if (Volatile.Read(ref inFlight) <= 0) return;
                long due = last + (long)(EngineHost.FrameDeltaTime * 1000), now = clock.ElapsedMilliseconds;
                int n = Volatile.Read(ref inFlight);
                lock (signal)
                    while (now < due && Volatile.Read(ref inFlight) >= n)
                    {
                        Monitor.Wait(signal, (int)(due - now));
                        now = clock.ElapsedMilliseconds;
                    }
                last = clock.ElapsedMilliseconds;
                if (Volatile.Read(ref inFlight) > 0) Schedule();
            }
        }
    }
}
