/*
 * Receives each stage of a drag over a target: begin, enter, move, leave and drop. Each stage gets
 * the pointer event, and every stage except leave also gets the dragged objects.
 */
using UnityEngine.EventSystems;

namespace Battlehub.RTCommon
{
    public interface IDragDropTarget
    {
        void BeginDrag(object[] dragObjects, PointerEventData eventData);
        void DragEnter(object[] dragObjects, PointerEventData eventData);
        void DragLeave(PointerEventData eventData);
        void Drag(object[] dragObjects, PointerEventData eventData);
        void Drop(object[] dragObjects, PointerEventData eventData);
    }
}
