/*
 * Base class for hover components. The pointer enter and exit callbacks set or clear
 * HoveredCurrent and raise the protected enter and exit events that subclasses subscribe to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
/// <summary>
/// 交互监听基类（添加进入退出方法）
/// </summary>
[RequireComponent(typeof(MaskableGraphic))]
public class UserDetectable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [System.NonSerialized]
    protected UnityEvent OnMouseEnter = new UnityEvent();
    [System.NonSerialized]
    protected UnityEvent OnMouseExit = new UnityEvent();
    /// <summary>
    /// 当前鼠标悬停于
    /// </summary>
    public UserDetectable HoveredCurrent { get; private set; }
    /// <summary>
    /// 鼠标是否在区域中
    /// </summary>
    public bool MouseOn => HoveredCurrent && HoveredCurrent.Equals(this);
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (HoveredCurrent != null && HoveredCurrent != this)
        {
            HoveredCurrent.OnMouseExit.Invoke();
        }
        HoveredCurrent = this;
        OnMouseEnter.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // The exit event fires only while this instance is the hovered one, so an exit without a
        // matching enter raises nothing.
        if (MouseOn)
        {
            HoveredCurrent = null;
            OnMouseExit.Invoke();
        }
    }
}
