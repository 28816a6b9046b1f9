/*
 * A ToggleGroup that tracks its child Toggles. Each toggle gets a listener that raises
 * OnToggleChanged when that toggle turns on, or when it turns off and no toggle remains on. Init
 * runs from Awake and can be called again to pick up new children; ClearToggles removes the
 * listeners and group links. SetOnToggle and SetAllTogglesOff act only on tracked toggles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 开关组：收集子物体上的 Toggle（Init），按名字点亮其中一个（SetOnToggle），
/// 任一开关打开、或全部关闭时发出 OnToggleChanged(该开关)。
/// </summary>
public class CustomToggleGroup : ToggleGroup
{
    [Serializable] public class ToggleEvent : UnityEvent<Toggle> { }

    public ToggleEvent OnToggleChanged = new ToggleEvent();

    /// <summary>
    /// Each listener is kept so ClearToggles can remove exactly the delegate that was added.
    /// </summary>
    private readonly Dictionary<Toggle, UnityAction<bool>> m_Items = new Dictionary<Toggle, UnityAction<bool>>();

    /// <summary>
    /// 当前打开的开关，没有则为 null
    /// </summary>
    public Toggle ActiveToggle
    {
        get
        {
            foreach (var t in m_Items.Keys)
                if (t && t.isOn) return t;
            return null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    /// <summary>
    /// 把子物体上的开关（含隐藏的）收进本组
    /// </summary>
    public void Init()
    {
        foreach (var tg in GetComponentsInChildren<Toggle>(true))
        {
            // Toggles already tracked are skipped, so repeated Init calls add no duplicate
            // listeners.
            if (m_Items.ContainsKey(tg)) continue;
            var t = tg;
            UnityAction<bool> act = on =>
            {
                if (on || ActiveToggle == null) OnToggleChanged.Invoke(t);
            };
            m_Items.Add(t, act);
            t.group = this;
            t.onValueChanged.AddListener(act);
        }
    }

    /// <summary>
    /// 让本组忘掉已收的开关
    /// </summary>
    public void ClearToggles()
    {
        foreach (var pair in m_Items)
        {
            if (!pair.Key) continue;
            pair.Key.onValueChanged.RemoveListener(pair.Value);
            if (pair.Key.group == this) pair.Key.group = null;
        }
        m_Items.Clear();
    }

    /// <summary>
    /// 打开名为 toggleName 的开关，关掉其余的
    /// </summary>
    public void SetOnToggle(string toggleName)
    {
        Toggle on = null;
        // If several toggles share the name, the last one found is used.
        foreach (var t in m_Items.Keys)
            if (t && t.name == toggleName) on = t;
        if (!on) return;
        foreach (var t in m_Items.Keys)
            if (t && t != on) t.SetIsOnWithoutNotify(false);
        // The other toggles are turned off silently first, so the only event is this toggle
        // turning on. If it was already on, no event fires.
        on.isOn = true;
    }

    /// <summary>
    /// 关掉全部开关
    /// </summary>
    public new void SetAllTogglesOff(bool sendCallback = true)
    {
        bool allow = allowSwitchOff;
        // allowSwitchOff is raised for the moment so the group lets the last toggle go off, then
        // the old setting is restored.
        allowSwitchOff = true;
        foreach (var t in m_Items.Keys)
            if (t) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        allowSwitchOff = allow;
    }
}
