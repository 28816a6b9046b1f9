/*
 * Adds a cached RectTransform and a pointer-over test to a UI component; MouseOn calls the
 * replaceable _mouseOn delegate set in Awake and reads any exception as false.
 */
using System;
using CalraRio.Unity.Common;
using CalraRio.Unity.UI;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UserRect : UIComponent
{
	private RectTransform m_rect;

	protected Func<bool> _mouseOn;

	public RectTransform rect
	{
		get
		{
			if (m_rect == null)
			{
				m_rect = base.transform.GetRect();
			}
			return m_rect;
		}
	}

	public bool MouseOn
	{
		get
		{
			try
			{
				return _mouseOn();
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	protected override void Awake()
	{
		_mouseOn = defaultMouseOnMethod;
	}

	private bool defaultMouseOnMethod()
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return false;
		}
		Vector2 v = Input.mousePosition - base.transform.position;
		v = MonoHelper.abs(v);
		// Strict test against half the size: a 200×100 rect accepts offsets below 100 and 50.
		if (v.x < rect.sizeDelta.x / 2f && v.y < rect.sizeDelta.y / 2f)
		{
			return true;
		}
		return false;
	}
}
