/*
 * Supplies a virtual layer panel with the child items of one canvas. Layout values such as range,
 * offset, spacing, border and item height are read live from the owning CanvasLayerPanel on every
 * access. UpdateWith rebuilds the data list from the canvas hierarchy and reuses cached wrappers,
 * so each item keeps one wrapper across refreshes.
 */
using System.Collections.Generic;
using Vision.Module;

public class CanvasLayerContainer : VirtualPanel<CanvasChildObjectPreviewVirtualItem>
{
    public UnityEngine.Vector2Int m_Offset;
    public override int OffsetX
    {
        get => m_Offset.x;
        protected set => m_Offset.x = value;
    }

    private CanvasLayerPanel reference;

    protected override IRangeProvider range => reference;
    protected override int position => reference.PositionOffset;

    protected override int spacing => reference.Spacing;

    protected override BorderTD border => reference.Border;

    protected override int ItemHeight => reference.ItemHeight;

    private CanvasLayerDataContainer dc;
    protected override DataContainer<CanvasChildObjectPreviewVirtualItem> m_DC => dc;
    /// <summary>
    /// Maps each scene item to its wrapper. Entries are never removed here, so a wrapper and its
    /// last PanelPosition survive repeated UpdateWith calls.
    /// </summary>
    Dictionary<MonoVisionItem, CanvasChildObjectPreviewVirtualItem> viMap = new Dictionary<MonoVisionItem, CanvasChildObjectPreviewVirtualItem>();
    public CanvasLayerContainer(CanvasLayerPanel panel, params CanvasChildObjectPreviewVirtualItem[] clips)
    {
        reference = panel;
        dc = new CanvasLayerDataContainer(clips);
    }
     
    public void UpdateWith(MonoVisionCanvas canvas)
    { 
        var subItems = canvas.GetComponentsInChildren<MonoVisionItem>();
        m_DC.Clear();
        // The canvas itself is also a MonoVisionItem, so it is filtered out and only its
        // descendants become rows.
        for (int i = 0; i < subItems.Length; i++)
            if (!(subItems[i] is MonoVisionCanvas))
            {
                if (!viMap.ContainsKey(subItems[i]))
                {
                    viMap.Add(subItems[i], new CanvasChildObjectPreviewVirtualItem(subItems[i]));
                }
                m_DC.Add(viMap[subItems[i]]);
            }
        // Orders rows by each item's sibling index within its own parent.
        m_DC.Sort((x, y) => x.HierarchyIndex.CompareTo(y.HierarchyIndex));
    }
    public class CanvasLayerDataContainer : DataContainer<CanvasChildObjectPreviewVirtualItem>
    {
        public CanvasLayerDataContainer(CanvasChildObjectPreviewVirtualItem[] objs) : base(objs) { }
    }
}
