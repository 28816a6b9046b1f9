// Stands in for ZenFulcrum.EmbeddedBrowser's cursor classes (ZFBrowser): BrowserNative.CursorType, BrowserCursor (the
// cursor the page under the mouse asks for) and CursorRendererBase (a component told when that cursor changes). No page
// is drawn or hovered here, so the cursor changes only through BrowserCursor.SetActiveCursor, which raises the change
// on every enabled renderer.
using System;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public static class BrowserNative
    {
        public enum CursorType
        {
            Pointer, Cross, Hand, IBeam, Wait, Help, EastResize, NorthResize, NorthEastResize, NorthWestResize, SouthResize,
            SouthEastResize, SouthWestResize, WestResize, NorthSouthResize, EastWestResize, NorthEastSouthWestResize,
            NorthWestSouthEastResize, Move, VerticalText, Progress, NoDrop, Grab, Grabbing
        }
    }

    public static class BrowserCursor
    {
        /// <summary>The cursor the page asks for.</summary>
        public static BrowserNative.CursorType CursorType { get; private set; } = BrowserNative.CursorType.Pointer;
        internal static event Action cursorChange = () => { };

        public static void SetActiveCursor(BrowserNative.CursorType type)
        {
            if (type == CursorType) return;
            CursorType = type;
            cursorChange();
        }
    }

    public abstract class CursorRendererBase : MonoBehaviour
    {
        protected virtual void OnEnable() => BrowserCursor.cursorChange += CursorChange;
        protected virtual void OnDisable() => BrowserCursor.cursorChange -= CursorChange;
        protected abstract void CursorChange();
    }
}
