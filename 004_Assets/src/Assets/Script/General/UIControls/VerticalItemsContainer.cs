/*
 * Measures the vertical span of its children. It takes the top edge of the first child and the
 * bottom edge of the last, from each child's world y position and half its rect height, and uses
 * their difference as the panel length. Size falls back to 100×100 until Start caches the
 * RectTransform.
 */
using UnityEngine;

public class VerticalItemsContainer : MonoBehaviour
{
    private RectTransform rectTransform;

    public Vector2 Size
    {
        get
        {
            if (rectTransform)
            {
                return rectTransform.rect.size;
            }
            return Vector2.one * 100;
        }
    }

    public float LastPointOffset;

    public float GetFirstPoint()
    {
        // With no children, both edge points are 0, so the panel length is 0.
        if (transform.childCount<1)
        {
            return 0;
        }

        Transform _li = transform.GetChild(0);

        // The cast throws InvalidCastException if a child has a plain Transform rather than a
        // RectTransform.
        Vector2 size = ((RectTransform)_li).rect.size;
        // Half the height is added to the position, which is the top edge for a centred pivot; for
        // example, y 200 and height 40 give 220.
        return _li.position.y + size.y / 2;
    }

    public float GetLastPoint()
    { 
        if (transform.childCount<1)
        {
            return 0;
        }

        Transform _li = transform.GetChild(transform.childCount - 1);

        Vector2 size = ((RectTransform)_li).rect.size;
        return _li.position.y - size.y / 2;
    }

    public float GetPanelLength()
    {
        return GetFirstPoint() - GetLastPoint();
    }

    public Vector2 PanelSize { get { return new Vector2(Size.x, GetPanelLength()); } }

    void Start()
    {
        rectTransform = transform as RectTransform;
    }
}
