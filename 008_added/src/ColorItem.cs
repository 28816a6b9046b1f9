using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 颜色项：属性面板上的一个颜色格，显示当前颜色；用户选色时发出 OnValueChanged，
/// 打开/关闭取色器时发出 OnSetonColorPicker / OnSetOffColorPicker（调用方借此开始/结束一次撤销记录）。
/// 代码给 Color 赋值只刷新显示，不发事件。
/// </summary>
public class ColorItem : MonoBehaviour
{
    [Serializable] public class ColorEvent : UnityEvent<Color> { }

    [SerializeField] private Graphic m_Display;
    [SerializeField] private Color m_Color = Color.white;

    public ColorEvent OnValueChanged = new ColorEvent();
    public UnityEvent OnSetonColorPicker = new UnityEvent();
    public UnityEvent OnSetOffColorPicker = new UnityEvent();

    public Color Color
    {
        get { return m_Color; }
        set
        {
            m_Color = value;
            if (m_Display) m_Display.color = value;
        }
    }
}
