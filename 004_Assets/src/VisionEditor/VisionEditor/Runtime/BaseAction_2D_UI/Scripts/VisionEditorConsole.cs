/*
 * Mirrors Unity log messages into a Text component on the same GameObject, colouring each by log
 * type with rich-text tags. Each message replaces the previous text, so only the latest entry is
 * visible. It subscribes to Application.logMessageReceived in Start and unsubscribes in OnDestroy,
 * which keeps the static event from calling into a destroyed component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VisionEditorConsole : MonoBehaviour
{
    private Text logText;

    void Start()
    {
        logText = GetComponent<Text>();
        // Turns on rich text so the color tags in UnityLogRev are rendered rather than shown as
        // text.
        logText.supportRichText = true;

        SubscribeEvent();

    }
    private void OnDestroy()
    {
        UnSubscribeEvent();

    }

    private void SubscribeEvent()
    {
        Application.logMessageReceived += UnityLogRev;
    }

    private void UnityLogRev(string condition, string stackTrace, LogType type)
    {
        switch (type)
        {
            case LogType.Error: logText.text = String.Format("<color=red>错误： {0}</color>", condition); break;
            // Assertions and exceptions get the same red prefixed message; warnings are orange and
            // plain logs keep their own text.
            case LogType.Assert: logText.text = String.Format("<color=red>发生了一些未知错误..\n {0}</color>", condition); break;
            case LogType.Warning: logText.text = String.Format("<color=orange>{0}</color>", condition); break;
            case LogType.Log: logText.text = condition; break;
            case LogType.Exception: logText.text = String.Format("<color=red>发生了一些未知错误..\n {0}</color>", condition); break;
            default: logText.text = String.Format("<color=yellow>{0}</color>", condition); break;
        }
    }

    private void UnSubscribeEvent()
    {
        Application.logMessageReceived -= UnityLogRev;
    }
}
