/*
 * Supplies a virtual font list to VirtualPanel. Layout values and the range come from the
 * VisionFontSelection instance, and the items are held in a FontItemDataContainer. The copy
 * constructor builds a new container from the source's items, so ApplyFilter can remove entries
 * from the copy without shrinking the source list.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;
using Vision.Editor;


public class FontListVirtualPanel : VirtualPanel<PanelFontItemVirtual>
{


    /// <summary>
    /// Captured once when the type is initialised, so it holds whatever VisionFontSelection.I was
    /// at that moment.
    /// </summary>
    static VisionFontSelection _ref = VisionFontSelection.I;

    protected override int position => _ref.PanelPosition;
    protected override int spacing => _ref.Spacing;
    protected override BorderTD border => _ref.Border;
    protected override int ItemHeight => _ref.FontItemHeight;

    protected override DataContainer<PanelFontItemVirtual> m_DC => dc;

    protected override IRangeProvider range => _ref;

    private FontItemDataContainer dc;

    public FontListVirtualPanel(params PanelFontItemVirtual[] items)
    {
        dc = new FontItemDataContainer(items);
    }
    public FontListVirtualPanel(FontListVirtualPanel source)
    {
        PanelFontItemVirtual[] newItems = new PanelFontItemVirtual[source.dc.Count];
        for (int i = 0; i < newItems.Length; i++)
        {
            newItems[i] = source.dc.PeekAt(i);
        }
        dc = new FontItemDataContainer(newItems);
    }

    internal void ApplyFilter(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        // Removes fonts whose name does not contain the text, ignoring case. For example, "sans"
        // keeps "OpenSans" and drops "Serif". An empty filter returns early and keeps every font.
        ArrayHelper.RemoveWhere<PanelFontItemVirtual>(dc, (item)=> !item.Font.FontName.ToLower().Contains(text.ToLower()) );
    }

    public class FontItemDataContainer : DataContainer<PanelFontItemVirtual>
    {
        public FontItemDataContainer(PanelFontItemVirtual[] objs) : base(objs) { }
    }
}
