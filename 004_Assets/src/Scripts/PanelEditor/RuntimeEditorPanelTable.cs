/*
 * Pairs toggles with editor panels. In Start each panel is switched on or off to match its
 * toggle's current state, then follows every later change of that toggle. It also calls
 * EnableIgnoreDimensionChange on every PixelPrefectText under this object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RuntimeEditorPanelTable : MonoBehaviour
{
    [SerializeField]
    PanelItem[] Panels;

    [Serializable]
    struct PanelItem
    {
        public Toggle toggle;
        public EditorPanel panel;
    }

    void Start()
    {
        foreach (PanelItem p in Panels)
        {
            p.toggle.onValueChanged.AddListener(NotifyPanelOn(p.panel));
            if (p.toggle.isOn)
            {
                p.panel.SetOn();
            }
            else
            {
                p.panel.SetOff(true);
            }
        }

        foreach(PixelPrefectText txt in GetComponentsInChildren<PixelPrefectText>())
        {
            txt.EnableIgnoreDimensionChange();
        }
    }

    /// <summary>
    /// Returns a separate closure per panel, so each toggle drives only its own paired panel.
    /// </summary>
    UnityEngine.Events.UnityAction<bool> NotifyPanelOn(EditorPanel panel)
    {
        return (bool val) =>
        {
            if(val)
            {
                panel.SetOn();
            }
            else
            {
                panel.SetOff(true);
            }

            MarkPanelIndexDirty();
        };
    }

    void MarkPanelIndexDirty()
    {

    }

}
