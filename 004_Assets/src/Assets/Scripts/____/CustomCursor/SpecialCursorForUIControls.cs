/*
 * Gives a UI control a hand-point cursor while it is interactable and a stop cursor otherwise.
 * Start checks the object for a button, toggle, slider, dropdown or input field, in a fixed order.
 * It stores a delegate that reads the interactable flag of the first control it finds. If none is
 * found, the delegate reads the object's active-in-hierarchy state instead. Hover tracking works
 * as in SpecialCursor, through this class's own static holder.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 指针光标类，必须要拥有组件Graphic，设置该UI控件的光标样式
/// </summary>
public class SpecialCursorForUIControls : MonoBehaviour, ICursorDriver, IPointerEnterHandler, IPointerExitHandler
{
	public string DriverName { get { return this.name; } }
	public bool InControl { get { return single && single == this; } }
	static SpecialCursorForUIControls single;
	/// <summary>
	/// Assigned once in Start. GetCursor invokes it directly, so Start must have run before the
	/// cursor is queried.
	/// </summary>
	private Func<bool> GetInterableState;
	void Start()
	{
        // The order matters when one object carries several controls. For example, an object with
        // both a Button and a Toggle takes the Button's flag.
        var btn = GetComponent<Button>();
        if (btn)
        {
            GetInterableState = () => btn.interactable;
            return;
        }

        var vbtn = GetComponent<UIButton>();
        if (vbtn)
        {
            GetInterableState = () => vbtn.interactable;
            return;
        }

        var btncst = GetComponent<CalraRio.Unity.UI.UserButton>();
        if (btncst)
        {
            GetInterableState = () => btncst.interactable;
            return;
        }

        var toggle = GetComponent<Toggle>();
        if (toggle)
        {
            GetInterableState = () => toggle.interactable;
            return;
        }

        var sldier = GetComponent<Slider>();
        if (sldier)
        {
            GetInterableState = () => sldier.interactable;
            return;
        }

        var dropdown = GetComponent<Dropdown>();
        if (dropdown)
        {
            GetInterableState = () => dropdown.interactable;
            return;
        }

        var dropdowntmp = GetComponent<TMPro.TMP_Dropdown>();
        if (dropdowntmp)
        {
            GetInterableState = () => dropdowntmp.interactable;
            return;
        }

        var inpputtmp = GetComponent<TMPro.TMP_InputField>();
        if (inpputtmp)
        {
            GetInterableState = () => inpputtmp.interactable;
            return;
        }
        // With this fallback, an object that is active in the hierarchy reports Hand_Point and an
        // inactive one reports Hand_Stop.
        GetInterableState = () => gameObject.activeInHierarchy;
    }
	/// <summary>
	/// 获取当前特殊光标样式
	/// </summary>
	/// <returns></returns>
	public CursorType GetCursor() {
        if (GetInterableState())
        {
			return CursorType.Hand_Point;
        }
        return CursorType.Hand_Stop;
    }

	public void OnPointerEnter( PointerEventData eventData ) {
		single = this;
		CustomCursor.RegisterController( this );
	}

	private void OnDisable()
	{
		if (single == this)
			single = null;
	}
	public void OnPointerExit( PointerEventData eventData ) {
		if ( single == this )
			single = null;
	}

	private void OnDestroy()
	{
		if (single == this)
			single = null;
	}
}
