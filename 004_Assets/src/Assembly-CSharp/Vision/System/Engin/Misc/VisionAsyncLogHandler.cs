/*
 * Bundles callbacks that report a long task's finish, progress, log, error, warning and abort;
 * Default routes each of them to the Unity console.
 */
using System;

public class VisionAsyncLogHandler
{
    public Action<bool, string> Finished;
    public Action<float> Progress;
    public Action<string> Log;
    public Action<string> Error;
    public Action<string> Warning;
    public Action OnAbort;
    /// <summary>
    /// Runs OnAbort first, then reports failure through Finished; both delegates must be set, or
    /// invoking a null one throws.
    /// </summary>
    public void Abort(string msg = "")
    {
        OnAbort();
        Finished(false, "User Call abort.!\n" + msg);
    }

    public static VisionAsyncLogHandler Default
    {
        get
        {
            return new VisionAsyncLogHandler()
            {
                Error = UnityEngine.Debug.LogError,
                Finished = (bool res, string msg) => { if (res) UnityEngine.Debug.Log("Success," + msg); else UnityEngine.Debug.LogWarning("False," + msg); },
                Log = UnityEngine.Debug.Log,
                OnAbort = () => { UnityEngine.Debug.Log("Abort"); },
                Progress = (float p) => { },
                Warning = UnityEngine.Debug.LogWarning
            };
        }
    }

}
