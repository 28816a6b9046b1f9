/*
 * Raises onBeginDrag when a pointer drag starts here; the empty OnDrag makes the object a drag
 * target for Unity's event system.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextPrefabsPanelPreviewObject : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    public UnityEvent onBeginDrag = new UnityEvent();

    public void OnBeginDrag(PointerEventData eventData)
    {
        onBeginDrag?.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {

    }
}
