/*
 * Drags a UI element by its transform.position. Pointer down stores the position, and each drag
 * moves it by the pointer's screen travel since the press, with optional X or Y lock. A static
 * field marks the instance mid-drag: it is set on drag and cleared by that instance's pointer up.
 * Empty virtual hooks run after each event for subclasses.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragMoveGraphic : UnityEngine.EventSystems.UIBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    private static DragMoveGraphic single;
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
    struct DragMoveSetting
    {
        public bool LookX;
        public bool LookY;
    }

    [SerializeField]
    DragMoveSetting lockOption;

    public virtual void OnDrag(PointerEventData eventData)
    {
        single = this;

        Vector2 current = __MovableItem_downposition + (eventData.position - eventData.pressPosition);

        if (lockOption.LookX)
        {
            current.x = __MovableItem_downposition.x;
        }
        if (lockOption.LookY)
        {
            current.y = __MovableItem_downposition.y;
        }
        transform.position = current;
        OnMouseDrag(eventData);
    }
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Stored as a Vector2, so z is dropped and each drag writes z = 0; screen-pixel travel
        // equals world units on a Screen Space Overlay canvas.
        __MovableItem_downposition = transform.position;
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
