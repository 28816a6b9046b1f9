/*
 * Wraps one MonoVisionItem as a fixed-size entry in the layer panel and records the position the
 * panel assigns it. Equality and hashing follow the wrapped item, so two wrappers of the same item
 * count as one.
 */
using System;
using UnityEngine;
using Vision.Module;

public class CanvasChildObjectPreviewVirtualItem : IPanelItem,ISizeExistObject2D
{
    internal static Vector2 CanvasCildObjectPreviewSize { get; set; } = new Vector2(232, 45);

    public MonoVisionItem Reference { get; private set; }
    public Vector2 Size => CanvasCildObjectPreviewSize; 

    /// <summary>
    /// One-based sibling position under the item's parent, or -1 once the referenced object is
    /// destroyed or null.
    /// </summary>
    public int HierarchyIndex => Reference ? Reference.transform.GetSiblingIndex() + 1 : -1;

    public Vector2 PanelPosition;

    public int VirtualPanelPosition => (int)PanelPosition.y;

    public CanvasChildObjectPreviewVirtualItem(MonoVisionItem monoVisionItem)
    {
        Reference = monoVisionItem;
    }

    public void SetPosition(int x, int y)
    {
        PanelPosition = new Vector2(x, y);
    }

    public override bool Equals(object obj)
    {
        return obj is CanvasChildObjectPreviewVirtualItem item && item.Reference.Equals(this.Reference);
    }

    public override int GetHashCode()
    {
        return Reference.GetHashCode();
    }
}
