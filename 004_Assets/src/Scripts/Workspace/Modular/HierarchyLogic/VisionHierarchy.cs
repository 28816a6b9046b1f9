/*
 * Shows the scene's canvases and their items as a scrollable, virtualized list. UpdateView
 * rebuilds a flat list in memory, with canvases in display order each followed by their child
 * items, and gives every entry a fixed slot. It then picks the entries inside the visible window
 * for the current scroll offset and draws them with pooled rows from ds. Wheel scrolling over the
 * panel moves a target offset that panelOffset eases toward, and each easing step reruns
 * UpdateView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VisionHierarchy : EditorPanel<VisionHierarchy>, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Flat list of rows. UpdateView must be called after the list changes to lay them out; with
    /// the default height and spacing, slot i sits at i * 29.
    /// </summary>
    private class HierarchyView : List<HierarchyItem>
    {
        public float ItemHeight = 24f;

        public float Spacing = 5f;

        /// <summary>
        /// ItemHeight + Spacing
        /// </summary>
        public float ItemCapcity => ItemHeight + Spacing;

        /// <summary>
        /// Need To Excute Manully
        /// </summary>
        public void UpdateView()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].PositionY = i * ItemCapcity;
            }
        }
    }

    public class HierarchyItem
    {
        int index;
        /// <summary>
        /// Takes the ordering index from the item's own data: DisplayIndex for canvases,
        /// HierarchyIndex for text, image, shape and video items, and the sibling index otherwise.
        /// Each type also gets a display label.
        /// </summary>
        public HierarchyItem(Vision.Module.MonoVisionItem item)
        {
            Name = item.name;
            uid = item.GetUid();
            Refer = item;
            if (item is MonoVisionCanvas)
            {
                Type = "镜头";
                index = (item as MonoVisionCanvas).DisplayIndex;
            }
            else if (item is MonoVisionText)
            {
                Type = "文本";
                index = (item as MonoVisionText).Text.HierarchyIndex;
            }
            else if (item is MonoVisionImage)
            {
                Type = "图像";
                index = (item as MonoVisionImage).Image.HierarchyIndex;
            }
            else if (item is MonoVisionSVG)
            {
                Type = "图形";
                index = (item as MonoVisionSVG).Shape.HierarchyIndex;
            }
            else if (item is MonoVisionVideo)
            {
                Type = "视频";
                index = (item as MonoVisionVideo).Video.HierarchyIndex;
            }
            else
            {
                Type = "未知";
                index = item.transform.GetSiblingIndex();
            }
        }

        public string uid { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public HierarchyItem Parent { get; set; }
        public Vision.Module.MonoVisionItem Refer { get; private set; }
        /// <summary>
        /// Counts parents: a canvas row is 0 and its items are 1.
        /// </summary>
        public int Deepth => Parent == null ? 0 : Parent.Deepth + 1;
        public float PositionY { get; set; }

        internal int GetItemIndex()
        {
            return index;
        }
    }

    #region Static

    /// <summary>
    /// Scroll position kept static so other code can read it through GetInstancePanelOffet.
    /// </summary>
    static float panelOffset;

    internal static float GetInstancePanelOffet()
    {
        return panelOffset;
    }

    #endregion Static

    #region Attach

    [SerializeField] DataStrct ds = new DataStrct();

    #endregion Attach

    #region React

    HierarchyView VirtualView;

    List<HierarchyItem> needsToDisplay;

    [SerializeField]
    Scrollbar scroll;

    bool isPointerStay = false;

    float targetOffset = 0;

    float Offset => panelOffset;

    float ContainerHeight { get; set; }

    #endregion React

    #region Serializiable Structure

    [Serializable]
    class DataStrct : UIPanelDataStruct<VisionHierarchyItem>
    {
        protected override Func<VisionHierarchyItem, bool> checkInVisibleMethod { get; }

        internal List<HierarchyItem> lst;

        Predicate<HierarchyItem> match;

        public DataStrct()
        {
            checkInVisibleMethod = checkInVisibleItem;
        }

        /// <summary>
        /// True when a displayed row's uid still appears in lst, the rows chosen for the current
        /// window.
        /// </summary>
        private bool checkInVisibleItem(VisionHierarchyItem obj)
        => lst.Find(match = (i) => string.Equals(i.uid, obj.ItemUid)) != null;
    }

    #endregion Serializiable Structure

    private void Start()
    {
        ds.prefab.gameObject.SetActive(false);
        VirtualView = new HierarchyView();
        needsToDisplay = new List<HierarchyItem>();

        OnVisibleChanged.AddListener(PanelVisibleChanged);
    }

    /// <summary>
    /// Largest scroll offset, the total list height minus the container height, never below 0.
    /// </summary>
    float flexableRange = 0;
    public float MouseSpeed = 20;

    private void Update()
    {
        if (!isOn)
            return;

        if (isPointerStay)
        {
            // The Mouse_ScrollWheel axis must exist in the project's input settings. The delta is
            // scaled by MouseSpeed, frame time and 240.
            var y = Input.GetAxis("Mouse_ScrollWheel") * MouseSpeed * Time.deltaTime * 240;
            if (y != 0)
            {
                targetOffset += y;
                targetOffset = Mathf.Clamp(targetOffset, 0, flexableRange);
            }
        }

        // panelOffset moves 12.5% of the gap per frame and snaps once within 1 unit, so the easing
        // ends. Every step rebuilds the whole view.
        if (targetOffset != panelOffset)
        {
            panelOffset = Mathf.Lerp(panelOffset, targetOffset, 0.125f);
            if (Mathf.Abs(panelOffset - targetOffset) < 1)
            {
                panelOffset = targetOffset;
            }
            UpdateView();
        }
    }

    private void PanelVisibleChanged(bool arg0)
    {
        if (arg0)
        {
            OnDisplayPanel();
            return;
        }

        OnClosePanel();
    }

    private void OnDisplayPanel()
    {
        UpdateView();
    }

    private void OnClosePanel()
    {
    }

    #region TryOut

    #region Updateview for view

    /// <summary>
    /// Order matters: the container height is read first because the scroll range and the window
    /// test both use it, and the flat list is cleared before rebuilding so rows are not duplicated.
    /// </summary>
    private void UpdateView()
    {
        UpdateContainerInfo();

        VirtualView.Clear();

        UpdateVirtualView();
        CalculateNeedsToDisplay();
        RedrawNeedtoDisplayObjects();
    }

    private void UpdateContainerInfo()
    {
        var rect = ds.prefab.transform.parent.transform as RectTransform;
        ContainerHeight = rect.rect.height;
    }

    /// <summary>
    /// Rows already on screen are kept and marked dirty. Only entries with no row of the same uid
    /// get a new one from the pool.
    /// </summary>
    private void RedrawNeedtoDisplayObjects()
    {
        ds.lst = needsToDisplay;
        ds.Refresh();

        foreach (var item in ds.alreadyDisplay)
        {
            UpdateItem(item);
        }

        needsToDisplay.RemoveAll((i) => ds.alreadyDisplay.Find((al) => string.Equals(al.ItemUid, i.uid)) != null);

        //DisplayAllItems
        foreach (var item in needsToDisplay)
        {
            DrawItem(item);
        }
    }

    private void UpdateItem(VisionHierarchyItem item)
    {
        item.MarkAsDirty();
    }

    private void DrawItem(HierarchyItem item)
    {
        var newItem = ds.GetT();
        ds.alreadyDisplay.Add(newItem);
        newItem.Prepare();
        newItem.SetObject(item);
    }

    /// <summary>
    /// Keeps an entry when Offset - PositionY lies between -ContainerHeight and one slot. With
    /// Offset 100 and a 400-high container, slot 58 gives 42 and is skipped, slot 87 gives 13 and
    /// is kept, slot 493 gives -393 and is kept, and slot 522 gives -422 and is skipped.
    /// </summary>
    private void CalculateNeedsToDisplay()
    {
        if (needsToDisplay == null)
        {
            needsToDisplay = new List<HierarchyItem>();
        }
        needsToDisplay.Clear();

        for (int i = 0; i < VirtualView.Count; i++)
        {
            var item = VirtualView[i];
            var realY = Offset - item.PositionY;
            if (realY <= VirtualView.ItemCapcity && realY >= -ContainerHeight)
            {
                needsToDisplay.Add(item);
            }
        }
    }

    /// <summary>
    /// Canvases are sorted by DisplayIndex and their items by sibling index. Canvases found among
    /// the children are skipped, so only the outer loop adds canvases.
    /// </summary>
    private void UpdateVirtualView()
    {
        var canvasses = new List<MonoVisionCanvas>(FindObjectsOfType<MonoVisionCanvas>());
        canvasses.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
        for (int i = 0; i < canvasses.Count; i++)
        {
            var item = canvasses[i];
            var tree = new HierarchyItem(item);

            VirtualView.Add(tree);

            //Add sub materials
            var itemss = new List<Vision.Module.MonoVisionItem>(item.GetComponentsInChildren<Vision.Module.MonoVisionItem>());
            itemss.Sort((a, b) => a.transform.GetSiblingIndex().CompareTo(b.transform.GetSiblingIndex()));
            for (int v = 0; v < itemss.Count; v++)
            {
                var sub = itemss[v];
                if (sub is MonoVisionCanvas)
                {
                    continue;
                }
                VirtualView.Add(new HierarchyItem(sub) { Parent = tree });
            }
        }

        VirtualView.UpdateView();
        // With 20 rows of 29 and a 400-high container, the range is 580 - 400 = 180.
        flexableRange = Mathf.Max(0, VirtualView.Count * VirtualView.ItemCapcity - ContainerHeight);
    }
    #endregion

    #region UIEvents


    /// <summary>
    /// Wheel input only scrolls the panel while the pointer is over it.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerStay = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerStay = true;
    }

    #endregion UIEvents

    #endregion TryOut
}
