/*
 * Shows the selected canvas's children as a virtualised, scrollable list of preview rows. Each
 * FixedUpdate recomputes the scroll range and rebuilds the container from the canvas. It then
 * gathers items inside min and max into Displayable, lets DSInfo recycle rows whose item left that
 * list, and gives pooled rows, in sibling order, to items lacking one. Wheel and scrollbar both
 * set PositionOffset, which snaps back into range once the wheel is idle. The scrollbar slides in
 * or out depending on hover over SliderArea and overflow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CanvasLayerPanel : EditorPanel<CanvasLayerPanel>, IRangeProvider
{
    private CanvasLayerContainer virtualContainer;

    [SerializeField]
    private float m_ItemHeight = 40;
    public float PanelScrollSpeed = 150;

    public Text HierarchyItemNumber;
    public BorderTD Border;

    private List<CanvasChildObjectPreviewVirtualItem> Displayable = new List<CanvasChildObjectPreviewVirtualItem>();
    public int Spacing = 10;

    /// <summary>
    /// Upper edge of the range given through IRangeProvider: half an item height, which is 20 with
    /// the default 40.
    /// </summary>
    public int max
    {
        get
        {
            return (int)(m_ItemHeight / 2);
        }
    }

    /// <summary>
    /// Lower edge, 20 past the negative screen height; on a 1080-pixel screen the range runs from
    /// -1100 to 20.
    /// </summary>
    public int min
    {
        get
        {
            return -20 - Screen.height;
        }
    }

    public int ItemHeight
    {
        get
        {
            return (int)m_ItemHeight;
        }
    }


    [SerializeField]
    private UserDetectable SliderArea;
    [SerializeField]
    private Scrollbar PositionScrollBar;
    [SerializeField]
    private CanvasLayerItemPreviewDS DSInfo;

    #region data
    [Serializable]
    private class CanvasLayerItemPreviewDS : UIPanelDataStruct<CanvasLayerItemPreview>
    {
        public List<CanvasChildObjectPreviewVirtualItem> DataSource;

        public CanvasLayerItemPreviewDS(CanvasLayerItemPreview @ref, List<CanvasChildObjectPreviewVirtualItem> list):base(@ref)
        {
            DataSource = list;
        }

        protected override Func<CanvasLayerItemPreview, bool> checkInVisibleMethod
        {
            get
            {
                return (go) => DataSource.Contains(go.VirtualItem);
            }
        }

        protected override CanvasLayerItemPreview instantiate()
        {
            return Instantiate(prefab, prefab.transform.parent);
        }
    }

   
    #endregion

    /// <summary>
    /// Orders items by their referenced object's sibling index, so rows follow the canvas's child
    /// order.
    /// </summary>
    private class sort_ccopvit : IComparer<CanvasChildObjectPreviewVirtualItem>
    {
        public static sort_ccopvit single = new sort_ccopvit();
        public int Compare(CanvasChildObjectPreviewVirtualItem x, CanvasChildObjectPreviewVirtualItem y)
        {
            return x.Reference.transform.GetSiblingIndex().CompareTo(y.Reference.transform.GetSiblingIndex());
        }
    }

    protected override void Awake()
    {
        base.Awake();
        virtualContainer = new CanvasLayerContainer(this,Array.Empty<CanvasChildObjectPreviewVirtualItem>());
        // DSInfo's visibility test reads this same list, so it always judges rows against the
        // latest in-range set.
        DSInfo.DataSource = Displayable;
        DSInfo.freeToUse = new Stack<CanvasLayerItemPreview>();
        DSInfo.prefab.gameObject.SetActive(false);
        SetOn();
    }

    private void Start()
    {
        PositionScrollBar.onValueChanged.AddListener(ScrollBarValueChanged);
        TryHideSlider();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        UpdateScrollRange();
        CheckCanvasChildAndGetSetData();

        // While Get(0) is false, a SliderArea hover state equal to wasHide means the bar's state
        // is stale (hovered but hidden, or shown but not hovered), so it is re-evaluated.
        if (!UserInputUtility.Get(0))
        {
            if (SliderArea.MouseOn.Equals(wasHide))
            {
                TryShowSlider();
            }
        }
    }
    private void Update()
    {

        if (MouseOnPanel())
        {
            float wheelvalue = UserInputUtility.GetMouseWheel();
           
            if (wheelvalue!=0)
            {
                // Wheel value times speed, e.g. 0.1 × 150 = 15 units; the bar takes the offset as
                // a clamped fraction of scrollRange, and snapping is put off for 0.15 s.
                PositionOffset += (int)(wheelvalue*PanelScrollSpeed);
                float val = PositionOffset / scrollRange;
                val = Mathf.Clamp01(val);
                PositionScrollBar.value = val;
                m_MouseReleaseTime = Time.time + 0.15f;
                return;
            }
        }

        // After 0.15 s without wheel input, the offset snaps to 0 when negative or when the range
        // is 5 or less. When past the end, it snaps to scrollRange - 1 with the bar at 1.
        if(m_MouseReleaseTime < Time.time)
        {
            if (scrollRange <= 5 || PositionOffset <= 0)
            {
                PositionOffset = 0;
                PositionScrollBar.value = 0;
                return;
            }

            if(PositionOffset > scrollRange)
            {
                PositionOffset = (int)scrollRange - 1;
                PositionScrollBar.value = 1;
                return;
            }
        }

    }

    internal void UpdateLocations()
    {
        virtualContainer.UpdateLocations();
    }

    float m_MouseReleaseTime = 0;
    bool wasHide = false;

    [SerializeField]
    private RectTransform panel;

    float scrollRange;
    public int PositionOffset = 0;
    bool UpdateScrollRange()
    {
        Vector2 panelSize = panel.rect.size;
        var first = virtualContainer.GetFirst();
        var last = virtualContainer.GetLast();
        if (first != null && last!=null)
            {
            // Content height is the spread between the first and last item positions, plus one
            // spacing and one item. First y=0, last y=-450, spacing 10 and height 40 give 500. A
            // 400-high panel then gets scrollRange 100 and bar size 1 - 100/500 = 0.8, floored at
            // 0.1.
            float range = first.PanelPosition.y - last.PanelPosition.y;
            range = Mathf.Abs(range);
            range += Spacing;
            range += ItemHeight;
            if (range > panelSize.y)
            {
                scrollRange = range - panelSize.y;
                float barSizeValue = scrollRange / range;
                barSizeValue = 1 - barSizeValue;
                barSizeValue = Mathf.Clamp(barSizeValue, 0.1f, 1);
                PositionScrollBar.size = barSizeValue;
                // The argument is ignored; this re-derives PositionOffset from the bar's value
                // against the new range and relayouts, on every tick the list overflows.
                ScrollBarValueChanged(0);
                return true;
            }
            scrollRange = 0;
            PositionScrollBar.value = 0;
        }
        else
        {
            scrollRange = 0;
            PositionScrollBar.value = 0;
        }

        return false;
    }
    /// <summary>
    /// Tests the mouse against a box of the rect's size centred on panel.position, which covers the
    /// visible panel when its pivot is centred.
    /// </summary>
    bool MouseOnPanel()
    {
        Rect panelRect = panel.rect;
        Vector2 panelPos = panel.position;
        Vector2 mouseV2 = UserInputUtility.MousePositionv2;

        if (mouseV2.y > panelRect.size.y / 2 + panelPos.y) return false;

        if (mouseV2.y < panelRect.size.y / -2 + panelPos.y) return false;

        if (mouseV2.x > panelRect.size.x / 2 + panelPos.x) return false;

        if (mouseV2.x < panelRect.size.x / -2 + panelPos.x) return false;

        return true;
    }

    void ScrollBarValueChanged(float arg0)
    {
        PositionOffset = (int)(PositionScrollBar.value * scrollRange);

        virtualContainer.UpdateLocations();
    }

    /// <summary>
    /// Each of TryShowSlider and TryHideSlider hands over to the other when NeedsSlider disagrees
    /// with it. Shown means items shifted 3 left and the bar at x = -7; hidden means no shift and
    /// the bar at x = 3.
    /// </summary>
    public void TryShowSlider()
    {
        wasHide = NeedsSlider() ? false : true;

        if (!wasHide)
        {
            virtualContainer.m_Offset = new Vector2Int( -3,0);
            virtualContainer.UpdateLocations();
            (PositionScrollBar.transform as RectTransform).anchoredPosition = new Vector2(-7, 0);
        }
        else
        {
            TryHideSlider();
        }
    }

    /// <summary>
    /// True only when the pointer is over SliderArea and the content overflows; UpdateScrollRange
    /// also refreshes scrollRange and the bar size as it decides.
    /// </summary>
    bool NeedsSlider()
    {
        if (!SliderArea.MouseOn)
        {
            return false;
        }
        return UpdateScrollRange();
    }

    public void TryHideSlider()
    {
        wasHide = NeedsSlider() ? false : true;
        if (wasHide)
        {
            virtualContainer.m_Offset = new Vector2Int(0, 0);
            virtualContainer.UpdateLocations();
            (PositionScrollBar.transform as RectTransform).anchoredPosition = new Vector2(3, 0);
        }
        else
        {
            TryShowSlider();
        }
    }

    #region data
    MonoVisionCanvas CurrentSelect
    {
        get
        {
            return VisionApp.Editor.Data?.CurrentSelectedCanvas;
        }
    }
    void CheckCanvasChildAndGetSetData()
    {

        // With no canvas selected, the container is emptied and every displayed row goes back to
        // the pool.
        if(CurrentSelect == null)
        {
            virtualContainer.DataContainer.Clear();
            DSInfo.ClearAlreadyDisplay();
            return;
        }
        virtualContainer.UpdateWith(CurrentSelect);
        virtualContainer.UpdateLocations();
        HierarchyItemNumber.text = $"对象数量：{virtualContainer.DataContainer.Count}";

        Displayable.Clear();
        Displayable.AddRange(virtualContainer.GetInRangeObjects());

       
        var noNeedtoDisplay = DSInfo.Refresh();
        UpdateView(noNeedtoDisplay);
    }

    void UpdateView(List<CanvasLayerItemPreview> noNeedtoDisplay)
    {
        // Refresh has recycled rows whose item left Displayable and returned the rows still in
        // use. Their items are dropped here so only in-range items without a row get one.
        Displayable.RemoveAll(i => noNeedtoDisplay.Find(d => d.VirtualItem.Equals(i)) != null);
        UpdateView();

    }

    void UpdateView()
    {
       if(Displayable.Count > 0)
        {
            Displayable.Sort(sort_ccopvit.single);
            RedisplayAllObjects(Displayable.ToArray());
        }
    }

    void RedisplayAllObjects(CanvasChildObjectPreviewVirtualItem[] displayable)
    {
        if (displayable == null || displayable.Length == 0)
        {
            return;
        }
        for (int i = 0; i < displayable.Length; i++)
        {
            var item = DSInfo.GetT();
            item.SetReference(displayable[i]);
            DSInfo.alreadyDisplay.Add(item);
        }
        virtualContainer.UpdateLocations();
    }

    #endregion
}
