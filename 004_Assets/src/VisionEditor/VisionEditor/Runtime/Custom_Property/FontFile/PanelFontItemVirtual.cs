/*
 * Layout record for one font in the virtual list, holding the font info, its hierarchy index, a
 * size and a virtual position. VirtualPanelPosition truncates the y position to an int; a y of
 * 57.8 gives 57.
 */
using UnityEngine;
using Vision.Editor;

public class PanelFontItemVirtual : IPanelItem,ISizeExistObject2D
{
    public Vector2 virtualPosition;
    public VisionFontCreateInfo Font
    {
        get;
        set;
    }
    public int HierarchyIndex
    {
        get;
        set;
    }
    public int VirtualPanelPosition => (int)virtualPosition.y;

    public PanelFontItemVirtual(int hieIndex)
    {
        this.HierarchyIndex = hieIndex;
        Size = new Vector2(192,25);
    }

    public void SetPosition(int x, int y)
    {
        this.virtualPosition = new Vector2(x, y);
    }

    public Vector2 Size { get ; set ; }
}
