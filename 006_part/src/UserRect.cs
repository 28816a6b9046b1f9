/*
 * Tests whether the mouse is over this UI rect through a replaceable predicate, which by default
 * checks a box centred on the transform.
 */
using UnityEngine;
using System;
using CalraRio.Unity.UI;

[RequireComponent(typeof(RectTransform))]
public class UserRect : UIComponent
{
    private RectTransform m_rect;
    public RectTransform rect
    {
        get
        {
            if (m_rect == null)
            {
                m_rect = transform as RectTransform;
            }
            return m_rect;
        }
    }
    protected Func<bool> _mouseOn;
    protected override void Awake()
    {
        _mouseOn = defaultMouseOnMethod;
    }
    private bool defaultMouseOnMethod()
    {
        if (!gameObject.activeInHierarchy) return false;
        // Treats transform.position as the rect centre in screen pixels: a 100x40 rect at
        // (200,100) with the mouse at (240,110) gives offset (40,10), inside half-size (50,20).
        var pos = (Vector2)Input.mousePosition - (Vector2)transform.position;
        pos.x = Mathf.Abs(pos.x);
        pos.y = Mathf.Abs(pos.y);
        return (
                pos.x < rect.rect.size.x / 2f &&
                pos.y < rect.rect.size.y / 2f
               );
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
}
