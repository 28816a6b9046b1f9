/*
 * Gives a UI graphic a fixed cursor style while the pointer is over it. On enter, this instance
 * becomes the shared static holder and is passed to CustomCursor. Exit, disable and destroy clear
 * the holder only while it is still this instance, so a hover that began later on another instance
 * is kept.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//指针光标类，必须要拥有组件Graphic，设置该游戏对象附近的单个光标样式
[RequireComponent( typeof( Graphic ) )]
[DisallowMultipleComponent]
public class SpecialCursor : MonoBehaviour, ICursorDriver, IPointerEnterHandler, IPointerExitHandler
{
	public CursorType cursor = CursorType.Hand_Point;
	public string DriverName { get { return this.name; } }
	/// <summary>
	/// This is true only for the most recently entered instance. A destroyed holder tests false
	/// through Unity's object bool conversion.
	/// </summary>
	public bool InControl { get { return single && single.Equals(this); } }
	static SpecialCursor single;
	/// <summary>
	/// 获取当前特殊光标样式
	/// </summary>
	/// <returns></returns>
	public CursorType GetCursor() {
		return cursor;
	}

	public void OnPointerEnter( PointerEventData eventData ) {
		single = this;
		CustomCursor.RegisterController( this );
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (single == this)
			single = null;
	}

	private void OnDisable()
	{
		if ( single == this )
			single = null;
	}
	private void OnDestroy()
	{
		if (single == this)
			single = null;
	}
}
