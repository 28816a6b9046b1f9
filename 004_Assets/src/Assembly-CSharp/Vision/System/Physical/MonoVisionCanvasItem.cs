/*
 * Base class for canvas items that records which item the pointer hovers over and routes clicks to
 * the selection system. A click either selects the item fresh or updates the current selection,
 * depending on Ctrl and on whether the item is already selected.
 */
using Battlehub.RTCommon;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vision.Module;

public abstract class MonoVisionCanvasItem : MonoVisionItem, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    private static MonoVisionCanvasItem currentPointerEnteredObject = null;
    public static MonoVisionCanvasItem CurrentHovered { get { return currentPointerEnteredObject; } }

    protected virtual bool isSelected
    {
        get { return VisionApp.Editor.SelectedObjectsContainsObject(this); }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (CanObjectSelectAction())
        {
            VisionApp.Selecter.ManaulSelect(this);
        }
        else
        {
            VisionApp.Selecter.UpdateSelect(this);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        currentPointerEnteredObject = this;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Clears the hover only if this item still owns it, so an exit that arrives after another
        // item's enter keeps the new hover.
        if (ReferenceEquals(currentPointerEnteredObject,this))
        { 
            currentPointerEnteredObject = null;
        }
    }

    private bool CanObjectSelectAction()
    {
        if(UserInputUtility.Ctrl)
        {
            return true;
        }
        return !this.isSelected;
    }
}
