/*
 * Keeps a set of editor panels mutually exclusive. At Awake each panel is switched off and given a
 * listener: when that panel turns on, the listener switches every panel off and then turns that
 * one back on. The syncLock flag stops the listener from reacting to state changes it triggers
 * itself.
 */
using Core;
using UnityEngine;

[System.Obsolete("not use anymore.", true)]
public class EditorPanelGroup : MonoBehaviour
{
    [SerializeField]
    private EditorPanel[] Panels;

    private bool syncLock = false;

    private bool AnyPanelOn = false;
    void Awake()
    {
        foreach (var panel in Panels)
        {
            EditorPanel _panel = panel;
            panel.OnPanelOnStateChange.AddListener((s) =>
            {
                if (syncLock)
                {
                    return;
                }
                syncLock = true;
                if (s == false)
                {
                    return;
                }
                for (int i = 0; i < Panels.Length; i++)
                {
                    Panels[i].SetOff(true);
                }
                _panel.SetOn();
                syncLock = false;
            });
            panel.SetOff();
        }
    }

    void FixedUpdate()
    {
    }
    void OnDestroy()
    {
    }
}
