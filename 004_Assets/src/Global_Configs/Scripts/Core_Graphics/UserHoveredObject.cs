/*
 * Turns the base enter and exit events into a single serialized bool event: true on enter, false
 * on exit. Start wires this up and raises false at once, so listeners begin in the not-hovered
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
/// <summary>
/// 用户鼠标悬停对象，指针方位改变事件
/// </summary>
public class UserHoveredObject : UserDetectable
{
    [SerializeField]
    [Tooltip("鼠标浮动变化事件")]
    protected UnityBoolEvent OnStatesChanged = new UnityBoolEvent();
    protected virtual void Start()
    {
        OnMouseEnter.AddListener(()=>OnStatesChanged.Invoke(true));
        OnMouseExit.AddListener(() => OnStatesChanged.Invoke(false));
        OnStatesChanged.Invoke(false);
    }
    [System.Serializable]
    protected class UnityBoolEvent : UnityEvent<bool> 
    {
    }
}
