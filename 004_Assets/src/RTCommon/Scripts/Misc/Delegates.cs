/*
 * Declares delegates for drag-and-drop pointer events and for reference replacement callbacks that
 * return a bool. The rest are events about ExposeToEditor objects.
 */
using UnityEngine.EventSystems;

namespace Battlehub.RTCommon
{
    public delegate void DragDropEventHander(PointerEventData pointerEventData);

    public delegate bool EraseReferenceCallback(Record record, object oldRef, object newRef);

    /// <summary>
    /// Passes both the old and the new value of the changed member.
    /// </summary>
    public delegate void ExposeToEditorChangeEvent<T>(ExposeToEditor obj, T oldValue, T newValue);

    public delegate void ExposeToEditorEvent(ExposeToEditor obj);

    public delegate void ExposeToEditorEvent<T>(ExposeToEditor obj, T arg);
}
