/*
 * Virtualized list of every MonoVisionPlayable in the scene. Showing the panel or moving the
 * scrollbar calls Refresh, which rebuilds virtualItems sorted by name. Refresh then gives each
 * item a y position from the scroll offset and draws only the rows near the container, using the
 * pool held by ds. The same pass recomputes the scrollable space that the scrollbar maps back to
 * the offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CalraRio;
using Battlehub.RTCommon;
using UnityEngine.EventSystems;
using Battlehub.RTHandles;

public class HierarchyPanel : EditorPanel<HierarchyPanel>
{
    #region unity instance
    [TooltipAttribute("面板上, 到顶部距离的偏移")]
    [SerializeField]
    private float offset = 0;

    [TooltipAttribute("Spacing for items")]
    [SerializeField]
    private float spacing = 0;

    [SerializeField]
    private DataStruct ds = new DataStruct();

    [SerializeField]
    RectTransform Container;

    [SerializeField]
    Scrollbar scrollbar;

    #endregion

    /// <summary>
    /// Total content height minus container height; the scrollbar is shown only when this is
    /// positive.
    /// </summary>
    private float scrollAbleSpace;

    private List<VirtualPanelItem> virtualItems = new List<VirtualPanelItem>();

    /// <summary>
    /// Uses string CompareTo on names; items with equal names have no guaranteed order because
    /// List.Sort is unstable.
    /// </summary>
    class CompareVirtualPanelItem : IComparer<VirtualPanelItem>
    {
        public int Compare(VirtualPanelItem x, VirtualPanelItem y)
        {
            return x.item.name.CompareTo(y.item.name);
        }
    }
    
    public class VirtualPanelItem
    {
        public VirtualPanelItem(MonoVisionItem3D mvi)
        {
            item = mvi;
            object_uid = item.GetInstanceID().ToString();
        }

        public int index { get; set; }

        public string object_uid { get; set; }

        public MonoVisionItem3D item { get; set; }

        public float position_y { get; set; }

        public bool ReferenceWith(MonoVisionItem3D item)
        {
            // Comparing as object makes this a reference check that bypasses Unity's overloaded
            // equality.
            return (object)item == this.item;
        }

        public static implicit operator bool(VirtualPanelItem item)
        {
            return item != null;
        }
    }


    [Serializable]
    private class DataStruct : UIPanelDataStruct<HierarchyItem3D>
    {
        protected override Func<HierarchyItem3D, bool> checkInVisibleMethod
        {
            get
            {
                return (_in) =>
                {
                    return true;
                };
            }
        }
    }

    void Start()
    {
        ds.prefab.gameObject.SetActive(false);
        RegisterEvent();
        scrollbar.onValueChanged.AddListener(scrollBarValueChanged);
    }

    void RegisterEvent()
    {
        OnVisibleChanged.AddListener(VisibleChanged);
    }

    private void VisibleChanged(bool arg0)
    {
        if(arg0)
        {
            OnShowPanel();
        }
        else
        {
            OnClosePanel();
        }
    }

    void OnClosePanel()
    {
        print(name + " closed");
    }

    void OnShowPanel()
    {
        Refresh();
    }

    private void scrollBarValueChanged(float arg0)
    {
        // Value 1 maps to offset 0 (top) and value 0 to the full scrollAbleSpace; e.g. 98
        // scrollable units and value 0.25 give offset 73.5.
        offset = (1 - arg0) * scrollAbleSpace;
        Refresh();
    }


    void Refresh()
    {
        MonoVisionPlayable[] array = FindObjectsOfType<MonoVisionPlayable>();
        if (this.UpdateVirtualContainers(array))
        {
            ReDrawPanelItems();
        }
    }

    private bool UpdateVirtualContainers(MonoVisionPlayable[] array)
    {
        List<MonoVisionItem3D> list = new List<MonoVisionItem3D>(array);

        virtualItems.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            MonoVisionItem3D mvi = list[i];
            virtualItems.Add(new VirtualPanelItem(mvi));
        }

        virtualItems.Sort(new CompareVirtualPanelItem());

        // Always reports a change, so every refresh redraws.
        return true;
    }

    private void ReDrawPanelItems()
    {
        ds.ClearAlreadyDisplay();
        GetNeedsToDrawItems();
    }

    VirtualPanelItem[] GetNeedsToDrawItems()
    {
        var list = new List<VirtualPanelItem>();

        float c_height = Container.rect.height;
        float v_height = (ds.prefab.transform as RectTransform).rect.height + spacing;

        for (int i = 0; i < virtualItems.Count; i++)
        {
            VirtualPanelItem vi = virtualItems[i];
            // Example: row height 18 plus spacing 2 gives v_height 20. With offset 0 and container
            // height 100, item i sits at -20i and is drawn while 20i < 120, so items 0 to 5. With
            // 10 items, full is 198, scrollAbleSpace is 98, and the scrollbar size is about 0.505.
            vi.position_y = offset - i * v_height;

            // Rows partly past either edge, up to one row height, are still drawn.
            if (vi.position_y < v_height && -vi.position_y < c_height + v_height)
            {
                // One-based, and assigned only to drawn items.
                vi.index = i + 1;
                DrawItem(vi);
                list.Add(vi);
            }
        }

        float full = v_height * virtualItems.Count - spacing;
        scrollAbleSpace = full - c_height;

        scrollbar.gameObject.SetActive(scrollAbleSpace > 0);
        if (scrollbar.gameObject.activeInHierarchy)
            scrollbar.size = Mathf.Clamp(c_height / full, 0.125f, 1);

        return list.ToArray();
    }

    void DrawItem(VirtualPanelItem item)
    {
        HierarchyItem3D hi = ds.GetT();
        ds.alreadyDisplay.Add(hi);
        hi.Prepare();
        hi.SetItem(item);
    }
}
