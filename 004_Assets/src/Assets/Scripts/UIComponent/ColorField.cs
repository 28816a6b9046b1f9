/*
 * Lets the user drag a pointer inside a rectangular color area and reports its position scaled to
 * 0 to 1 on each axis. After a left press inside the area, the pointer follows the mouse while the
 * button is held. Every frame the pointer is clamped to the rectangle, and OnColorPositionChanged
 * fires whenever the scaled position differs from the last one reported.
 */
using CalraRio;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColorField : UserRect
{
    internal Action<Vector2> OnColorPositionChanged;
    [SerializeField]
    Image colorPointer;
    [SerializeField]
    Image baseColorImage;
    bool downinArea;
    Vector2 MouseP { get { return Input.mousePosition; } }
    Vector2 MyPoistion { get { return transform.position; } }
    Vector2 Size { get { return rect.sizeDelta; } }

    public Vector2 ColorPosition
    {
        get
        {
            // anchoredPosition is measured from the center, so adding half the size and dividing
            // maps -Size/2..Size/2 to 0..1; e.g. size 200×100 with the pointer at (50, -25) gives
            // (0.75, 0.25). A zero size gives NaN, which is printed.
            var res = (colorPointer.rectTransform.anchoredPosition + Size / 2) / Size;
            if (float.IsNaN(res.x) || float.IsNaN(res.y))
            {
                print(res);
            }
            return res;
        }

        // Inverse of the getter: (0.75, 0.25) on a 200×100 area sets (50, -25).
        set { colorPointer.rectTransform.anchoredPosition = value * Size - Size / 2; }
    }

    public void SetBaseColor(Color color)
    {
        // Alpha is forced to 1 so the base hue always shows opaque.
        color.a = 1;
        baseColorImage.color = color;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && MouseOn)
        {
            downinArea = true;
        }
        if (Input.GetMouseButton(0) && downinArea)
        {
            // Uses the offset between the screen mouse position and this transform's position as
            // the pointer's anchored position.
            colorPointer.rectTransform.anchoredPosition = MouseP - MyPoistion;
        }
        if (Input.GetMouseButtonUp(0))
        {
            downinArea = false;

        }
        colorPointer.rectTransform.anchoredPosition = Clamp(colorPointer.rectTransform.anchoredPosition);
        if (tmp != ColorPosition)
        {
            tmp = ColorPosition;
            OnColorPositionChanged?.Invoke(tmp);
        }
    }

    /// <summary>
    /// Last reported position; it starts at zero, so the first frame whose position is not zero
    /// fires the event.
    /// </summary>
    Vector2 tmp;
    private Vector2 Clamp(Vector2 anchoredPosition)
    {
        anchoredPosition.y = Mathf.Clamp(anchoredPosition.y, -Size.y / 2, Size.y / 2);
        anchoredPosition.x = Mathf.Clamp(anchoredPosition.x, -Size.x / 2, Size.x / 2);
        return anchoredPosition;
    }
}
