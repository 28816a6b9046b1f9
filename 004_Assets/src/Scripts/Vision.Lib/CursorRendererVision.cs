/*
 * Connects the embedded browser's cursor to the app's custom cursor system. When the base renderer
 * reports a cursor change, this object registers itself with CustomCursor, and GetCursor
 * translates the browser's current cursor type into the app's CursorType. The driver counts as in
 * control only while its GameObject is active in the hierarchy.
 */
using UnityEngine;
using CalraRio.Unity;
using Browser = ZenFulcrum.EmbeddedBrowser.BrowserNative.CursorType;

public class CursorRendererVision : ZenFulcrum.EmbeddedBrowser.CursorRendererBase, ICursorDriver
{
    /// <summary>
    /// Reads the static browser cursor on every access, so GetCursor reflects the latest value.
    /// </summary>
    Browser browserType
    {
        get { return ZenFulcrum.EmbeddedBrowser.BrowserCursor.CursorType; }
    }

    public string DriverName
    {
        get
        {
            return nameof(CursorRendererVision);
        }
    }

    public bool InControl
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Several browser cursors share one app cursor: Help and Grabbing both become Hand_Point, and
    /// SouthEast shares Zoom_TopLeft with NorthWest because they lie on one diagonal. The two-way
    /// diagonal types and any unlisted type fall back to Normal.
    /// </summary>
    public CursorType GetCursor()
    {
        switch (browserType)
        {
            case Browser.Pointer:
                return CursorType.Normal;
            case Browser.Cross:
                return CursorType.Normal;
            case Browser.Hand:
                return CursorType.Hand_Point;
            case Browser.IBeam:
                return CursorType.TextInput;
            case Browser.Wait:
                return CursorType.Wait;
            case Browser.Help:
                return CursorType.Hand_Point;
            case Browser.EastResize:
                return CursorType.Zoom_Horizontal;
            case Browser.NorthResize:
                return CursorType.Zoom_Vertical;
            case Browser.NorthEastResize:
                return CursorType.Zoom_TopRight;
            case Browser.NorthWestResize:
                return CursorType.Zoom_TopLeft;
            case Browser.SouthResize:
                return CursorType.Zoom_Vertical;
            case Browser.SouthEastResize:
                return CursorType.Zoom_TopLeft;
            case Browser.SouthWestResize:
                return CursorType.Zoom_TopRight;
            case Browser.WestResize:
                return CursorType.Zoom_Horizontal;
            case Browser.NorthSouthResize:
                return CursorType.Zoom_Vertical;
            case Browser.EastWestResize:
                return CursorType.Zoom_Horizontal;
            case Browser.NorthEastSouthWestResize:
                return CursorType.Normal;
            case Browser.NorthWestSouthEastResize:
                return CursorType.Normal;
            case Browser.Move:
                return CursorType.Move;
            case Browser.VerticalText:
                return CursorType.TextInput;
            case Browser.Progress:
                return CursorType.Wait;
            case Browser.NoDrop:
                return CursorType.Hand_Stop;
            case Browser.Grab:
                return CursorType.Hand;
            case Browser.Grabbing:
                return CursorType.Hand_Point;
            default:
                return CursorType.Normal;
        }
    }
    /// <summary>
    /// Registers this object with CustomCursor on each browser cursor change.
    /// </summary>
    protected override void CursorChange()
    {
        CustomCursor.RegisterController(this);
    }
}
