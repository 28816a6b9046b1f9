using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 颜色项：属性面板上的一个颜色格，显示当前颜色；用户选色时发出 OnValueChanged，
/// 打开/关闭取色器时发出 OnSetonColorPicker / OnSetOffColorPicker（调用方借此开始/结束一次撤销记录）。
/// 代码给 Color 赋值只刷新显示，不发事件。单击打开取色器（Evravel.ColorPicker），取色器开着时所选颜色随时发出，
/// 确定/取消关闭时发出最终颜色（取消为打开时的颜色）；透明度不变。
/// </summary>
public class ColorItem : MonoBehaviour, IPointerClickHandler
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

    static MonoBehaviour s_Picking; // 取色器当前为之取色的颜色项（声明为 MonoBehaviour：颜色项不是单例）

    public void OnPointerClick(PointerEventData eventData)
    {
        s_Picking = this;
        OnSetonColorPicker.Invoke();
        Evravel.ColorPicker.Show(m_Color, c =>
        {
            if (s_Picking == this) s_Picking = null;
            Pick(c);
            OnSetOffColorPicker.Invoke();
        });
    }

    void Update()
    {
        if (s_Picking == this && Evravel.ColorPicker.IsOn) Pick(Evravel.ColorPicker.Color);
    }

    void Pick(Color c)
    {
        c.a = m_Color.a; // 取色器不改透明度
        if (c == m_Color) return;
        Color = c;
        OnValueChanged.Invoke(c);
    }
}
