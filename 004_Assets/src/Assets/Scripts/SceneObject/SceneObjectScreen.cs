/*
 * Base for draggable 2D screen objects that belong to the 2D scene tree. Dragging works only while
 * VAEditor2D is active, and a mouse-down makes the object VAEditor2D's activeObject.
 */
using Battlehub.RTHandles;
using UnityEngine.EventSystems;

public abstract class SceneObjectScreen : DragMoveGraphicAnchorPosition, IPropertiesProvider
{
    public string PannelIdentity { get; } = "SceneObjectScreen";

    /// <summary>
    /// Create2DObjs is a virtual call made from the base constructor. The derived override
    /// therefore runs before the derived constructor body: it can read derived field initializers
    /// but nothing that body assigns.
    /// </summary>
    public SceneObjectScreen()
    {
        sceneObject = Create2DObjs();
    }
    public SceneObject2D sceneObject { get; set; }

    public virtual IProperty[] GetProperties()
    {
        return new IProperty[] { };
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (VAEditor2D.Activated == false)
        {
            return;
        }
        base.OnDrag(eventData);
    }

    public void OnPropertiesPanelActive()
    {

    }

    public void OnPropertiesPanelDeactive()
    {

    }

    /// <summary>
    /// Records this object as active without calling the base handler.
    /// </summary>
    protected override void OnMouseDown(PointerEventData eventData)
    {
        VAEditor2D.activeObject = this;
    }

    protected abstract SceneObject2D Create2DObjs();
}
