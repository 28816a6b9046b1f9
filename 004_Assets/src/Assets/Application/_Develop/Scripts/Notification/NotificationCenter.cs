/*
 * Sends waiting-panel and log messages to the Unity console, handing most of them to
 * CoroutineHelper.PushJob as queued jobs.
 */
using CalraRio.Unity;
using UnityEngine;
/// <summary>
/// 通知中心
/// </summary>
public class NotificationCenter
{
    internal static void ShowWaittingPanel(string title, string message, int style)
    {
        CoroutineHelper.PushJob(() => { Debug.LogFormat("{0},{1}", message, title); });
    }

    internal static void ClearWaittingPanel()
    {
        CoroutineHelper.PushJob(() => { Debug.Log("Clear notification"); });
    }

    internal static void Log(string v)
    {
        CoroutineHelper.PushJob(() => { Debug.Log(v); });
    }

    internal static void LogFormat(string v, params object[] context)
    {
        // Unlike the other members, this writes to the console directly in the calling context and
        // does not push a job.
        Debug.LogFormat(v, context);
    }

    internal static void LogError(object v)
    {
        CoroutineHelper.PushJob(() => { Debug.LogError(v); });
    }
}
