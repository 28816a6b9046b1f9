/*
 * Drags a UI element by its anchored position. Pointer down records the RectTransform's
 * anchoredPosition. Each drag then sets it to that start plus the pointer's travel since the
 * press, optionally holding X or Y fixed. A static field holds the instance being dragged: it is
 * set on each drag, cleared by that instance's pointer up, and backs both IsDraging properties.
 * Subclasses react through the empty virtual hooks, which run after the base handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class DragMoveGraphicAnchorPosition : UnityEngine.EventSystems.UIBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    private static DragMoveGraphicAnchorPosition single;
    public static bool IsDraging
    {
        get { return (bool)single; }
    }

    protected bool isDraging
    {
        get
        {
            return (bool)single && (single == this);
        }
    }

    Vector2 __MovableItem_downposition;

    [System.Serializable]
    protected struct DragMoveSetting
    {
        public bool LookX;
        public bool LookY;
    }

    [SerializeField]
    protected DragMoveSetting lockOption;

    RectTransform m_Rect;
    public RectTransform Rect
    {
        get
        {
            if (!m_Rect)
            {
                m_Rect = transform as RectTransform;
            }
            return m_Rect;
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        single = this;

        // The pointer's travel in screen pixels is added to the start: start (100,50), press
        // (300,200) and pointer now at (320,190) give (120,40).
        Vector2 current = __MovableItem_downposition + (eventData.position - eventData.pressPosition);

        if (lockOption.LookX)
        {
            current.x = __MovableItem_downposition.x;
        }
        if (lockOption.LookY)
        {
            current.y = __MovableItem_downposition.y;
        }
        Rect.anchoredPosition = current;
        OnMouseDrag(eventData);
    }
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        __MovableItem_downposition = Rect.anchoredPosition;
        OnMouseDown(eventData);
    }
    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (single == this)
        {
            single = null;
        }
        OnMouseUp(eventData);
    }
    protected virtual void OnMouseDrag(PointerEventData eventData)
    {

    }
    protected virtual void OnMouseDown(PointerEventData eventData)
    {

    }
    protected virtual void OnMouseUp(PointerEventData eventData)
    {

    }



}
