/*
 * Lists the animation clips of the current canvas as a virtually scrolled column, and builds rows
 * only for the clips that virtualContainer.GetInRangeObjects returns. virtualContainer holds one
 * AnimationClipData per clip from VisionAnimationSystem and lays them out with this panel's
 * Spacing, ItemHeight, PositionOffset and Border. Each FixedUpdate rebuilds the visible set,
 * giving a row from DsInfo to each clip not yet shown. When the selected canvas changes, the
 * selection is cleared, scrolling is reset and the clips are reloaded. Releasing a dragged row
 * moves its clip toward the row nearest the pointer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CalraRio.Unity;
using Vision.Module;
using Vision.Animation.Vision;
using static UserInputUtility;
public class AnimationSettingPanel : EditorPanel<AnimationSettingPanel>, IRangeProvider
{
    /// <summary>
    /// Static and recreated in every Awake. It reads its layout settings back from this panel.
    /// </summary>
    internal static AnimationClipsContainer virtualContainer;
    public Text counter;
    public BorderTD Border;

    [Serializable]
    private class dsInfo: UIPanelDataStruct<AnimateClipPreviewItem>
    {
        public AnimationSettingPanel parent;
        public dsInfo(AnimateClipPreviewItem @ref) : base(@ref)
        {
        }

        protected override Func<AnimateClipPreviewItem, bool> checkInVisibleMethod => CheckVirtualContainerExistDisplayItem;

        private bool CheckVirtualContainerExistDisplayItem(AnimateClipPreviewItem clip)
        {
            return parent.NeedsToDisplay.Contains(clip.AnimationData);
        }

        protected override AnimateClipPreviewItem instantiate()
        {
            return Instantiate(prefab,prefab.transform.parent);
        }
    }

    [SerializeField]
    private dsInfo DsInfo;

    /// <summary>
    /// Holds the clips in the current virtual range and is rebuilt each FixedUpdate. After
    /// filtering, it keeps only the clips that still need a row.
    /// </summary>
    private List<AnimationClipData> NeedsToDisplay;

    [SerializeField]
    private RectTransform container;

    [SerializeField]
    private Graphic placeHolder;


    public int Spacing = 10;
    public int PositionOffset;
    public int ItemHeight = 36;

    public Button AddAnimate;
    public Button AddAnimateForHierarchyItem;
  
    private int ScrollAble;

    /// <summary>
    /// Scroll bounds handed to the container through IRangeProvider. min depends on the screen
    /// height: a 1080-pixel screen gives -1130.
    /// </summary>
    public int max => 18;
    public int min => -50 - Screen.height;

    /// <summary>
    /// Static so that rows and AnimationSettingExtent can read it. It is null before Awake and
    /// after OnDestroy.
    /// </summary>
    public static MicroSelecter<AnimateClipPreviewItem> Selection;

    private MonoVisionItem currentSelect => VisionApp.Editor.Data.CurrentSelect;

    private MonoVisionCanvas lastFrame { get; set; }

    protected override void Awake()
    {
        base.Awake();
        virtualContainer = new AnimationClipsContainer(this);
       
        DsInfo.prefab.gameObject.SetActive(false);
        DsInfo.freeToUse = new Stack<AnimateClipPreviewItem>();
        DsInfo.parent = this;
        NeedsToDisplay = new List<AnimationClipData>();
        Selection = new MicroSelecter<AnimateClipPreviewItem>();
        // Every selection change re-highlights the rows already shown.
        Selection.selectionChanged = PanelItemSelectionChanged;

        setDragObjectPlacePositionGrahic(false);
    }

    private void OnDestroy()
    {
        Selection = null;
    }

    [SerializeField]
    private float PanelScrollSpeed = 200;

    // Start is called before the first frame update
    void Start()
    {
        this.OnVisibleChanged.AddListener(OnVisibleChange);

        AddAnimate.onClick.AddListener(TryAddAnimateToCurrentItem);
        AddAnimateForHierarchyItem.onClick.AddListener(TryAddAnimateToCurrentHierarchyItem);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonUp(0))
        {
            virtualContainer.UpdateLocations();
        }
       // While UserInputUtility.Get(0) is true, the placeholder snaps to the virtual position of
       // the row nearest the pointer.
       if(CanUpdatePlaceHolder())
        {
            TryUpdatePlaceHolder();
        }
        UpdateMouseChange();
    }

    private bool CanUpdatePlaceHolder()
    {
        return UserInputUtility.Get(0);
    }

    private void TryUpdatePlaceHolder()
    {
        var item = GetPointerPointItem();
        if (item != null)
        {
            placeHolder.rectTransform.anchoredPosition = item.AnimationData.VirtualPosition;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

       // The canvas check runs first, so the rows built in the same step already come from the
       // newly loaded clips.
       CheckVisionCanvasChange();

        UpdatePanelItems();

        UpdatePanelStetus();

       

        UpdateSCrollAble();

    }

    private void UpdateMouseChange()
    {
        if(  MouseOnPanel())
        {
            float wheel = GetMouseWheel();

          
            if (wheel != 0)
            {
                // Wheel input is scaled by PanelScrollSpeed and clamped to 0..ScrollAble. A wheel
                // value of 0.1 at speed 200 adds 20, and with ScrollAble 0 the offset stays 0.
                PositionOffset += (int)(wheel * PanelScrollSpeed);
                PositionOffset = Mathf.Clamp(PositionOffset, 0, ScrollAble);

                UpdatePanelItemLocations();
            }
        }
       
    }

    private void PanelItemSelectionChanged()
    {
        foreach(var v in DsInfo.alreadyDisplay)
        {
            if(v == Selection.activeObject)
            {
                v.OnSelected();
            }else
            {
                v.OnDeselected();
            }
        }
    }

    private bool UpdateSCrollAble()
    {
        Vector2 SizeOfRectTransform = container.rect.size;

        AnimationClipData first = virtualContainer.GetFirst();
        AnimationClipData last = virtualContainer.GetLast();

        if (first != null && last != null)
        {
            // Content height is the gap between the first and last clip plus one spacing, one item
            // height and a fixed 25. Example: clips at 0 and -460 with the defaults give
            // 460+10+36+25 = 531, so a container 400 high gets a ScrollAble of 131.
            int panelOffset = first.VirtualPanelPosition - last.VirtualPanelPosition;
            panelOffset = Mathf.Abs(panelOffset);

            panelOffset += Spacing;
            panelOffset += ItemHeight;
            panelOffset += 25;

            if (panelOffset > SizeOfRectTransform.y)
            {
                ScrollAble = (int)(panelOffset - SizeOfRectTransform.y);

                float vv = ScrollAble * 1f / panelOffset;

                vv = 1 - vv;

                vv = Mathf.Clamp(vv, 0.1f, 1);

                return true;
              
              
            }
            else
            {
                ScrollAble = 0;
                PositionOffset = 0;
            }

        }
        // Returns false both when everything fits and when there are no clips. With no clips,
        // ScrollAble keeps its previous value.
        return false;
    }

    internal void UpdatePanelItemLocations()
    {
        virtualContainer.UpdateLocations();
    }

    private bool MouseOnPanel()
    {
        // Treats the container's world position as the centre of its rect. The pointer is on the
        // panel only when it lies within half the rect size of that centre on both axes.
        var ct = container.rect;
        var po = (Vector2)container.transform.position;
        var mouse = MousePositionv2;
        if (mouse.y > ct.size.y / 2f + po.y)
            return false;
        if (mouse.y < ct.size.y / -2f + po.y)
            return false;

        if (mouse.x > ct.size.x / 2f + po.x)
            return false;
        if (mouse.x < ct.size.x / -2f + po.x)
            return false;
        return true;
    }

    private void CheckVisionCanvasChange()
    {
        // Fires when no canvas has been recorded yet, or when a canvas is selected and differs
        // from the recorded one. Deselecting every canvas does not reset the list by itself.
        if (!lastFrame || VisionApp.Editor.Data.CurrentSelectedCanvas && VisionApp.Editor.Data.CurrentSelectedCanvas != lastFrame)
        {
            Selection.activeObject = null;
            lastFrame = VisionApp.Editor.Data.CurrentSelectedCanvas;
            PositionOffset = 0;
            ScrollAble = 0;
            RedisplayAllAddedAnimateClipItems();
        }
    }

    private void UpdatePanelStetus()
    {
        AddAnimate.interactable = currentSelect && !(currentSelect is MonoVisionCanvas);
    }

    private void TryAddAnimateToCurrentHierarchyItem()
    {
        if (CanvasLayerItemPreview.currentSelect && CanvasLayerItemPreview.currentSelect.isSelected)
        {
            EditorPanel<AnimateEnumPanel>.instance.AddNewAnimateAsHierarchyItem();

        }
    }

    private void TryAddAnimateToCurrentItem()
    {
        var currentSelect = VisionApp.Editor.Data?.CurrentSelect;

        if (currentSelect && !(currentSelect is MonoVisionCanvas))
        {
            EditorPanel<AnimateEnumPanel>.instance.AddNewAnimate(currentSelect);
        }
    }

    private void OnVisibleChange(bool arg0)
    {
        if(arg0)
        {
            OnDisplayAnimationWindow();
        }else
        {
            OnCloseAnimationWindow();
        }
    }

    internal void SetPanelDirty()
    {
        RefreshVirtualData();
    }

    private void OnCloseAnimationWindow()
    {
        
    }

    private void OnDisplayAnimationWindow()
    {
    }

    public void RefreshVirtualData()
    {
        RedisplayAllAddedAnimateClipItems();
    }

    private void RedisplayAllAddedAnimateClipItems()
    {
         // Replaces the container's data with the current clips. Rows follow in the next
         // UpdatePanelItems.
         virtualContainer.DataContainer.Clear();
         virtualContainer.DataContainer.AddRange(VisionAnimationSystem.GetCurrentAnimateClips());
    }

   

    private void UpdatePanelItems()
    {
        
        NeedsToDisplay.Clear();
        NeedsToDisplay.AddRange(virtualContainer.GetInRangeObjects());
        counter.text = string.Format("动画数量：{0}", virtualContainer.DataContainer.Count);
        // Rows returned by DsInfo.Refresh are treated as already displayed. Their clips are
        // removed from NeedsToDisplay so that no second row is made for them.
        var allInVisiblePanelList = DsInfo.Refresh();

        List<AnimationClipData> alreadyDisplayACDS = new List<AnimationClipData>();

        foreach (var o in allInVisiblePanelList)
        {
            alreadyDisplayACDS.Add(o.AnimationData);
        }


        NeedsToDisplay.RemoveAll(delegate (AnimationClipData item ) {
            return alreadyDisplayACDS.Contains(item);
        });
        

        if (NeedsToDisplay.Count > 0)
        {
            virtualContainer.UpdateLocations();
            for(int i = 0;i < NeedsToDisplay.Count ; i++)
            {
                var ds = DsInfo.GetT();
                DsInfo.alreadyDisplay.Add(ds);
                ds.Prepare();
                ds.Set(NeedsToDisplay[i]);
                
            }
        }


    }

    private void setDragObjectPlacePositionGrahic(bool state)
    {
        placeHolder.gameObject.SetActive(state);
    }


    public static void DragObjectRelease(AnimateClipPreviewItem from)
    {
      EditorPanel<AnimationSettingPanel>.instance.setDragObjectPlacePositionGrahic(false);
      if (EditorPanel<AnimationSettingPanel>.instance) {
            var to = GetPointerPointItem();
           
           // The list is reloaded only when VisionAnimationSystem.Move returns true.
           if(VisionAnimationSystem.Move( from, to))
            {
                EditorPanel<AnimationSettingPanel>.instance.RefreshVirtualData();
            }
            
        }
    }

    private static AnimateClipPreviewItem GetPointerPointItem()
    {
        // Converts the pointer's y into a distance from the top of the screen minus a fixed 284,
        // then picks the displayed row whose VirtualPanelPosition is closest to its negation.
        // Example: screen 1080 and pointer y 500 give Poy 296, so a row at -290 (distance 6) beats
        // one at -326 (distance 30). Ties keep the earlier row, and the result is null when no
        // rows are shown.
        int offset = 284;
        float NoffsetPosition = MousePositionv2.y;
        float Poy = Screen.height - NoffsetPosition - offset;
        AnimateClipPreviewItem clip = null;
        foreach (var ds in EditorPanel<AnimationSettingPanel>.instance.DsInfo.alreadyDisplay)
        {
            if(clip == null)
            {
                clip = ds;
            }else
            {
                var d = Mathf.Abs(Poy + clip.AnimationData.VirtualPanelPosition);
                if(Mathf.Abs(Poy + ds.AnimationData.VirtualPanelPosition) < d)
                {
                    clip = ds;
                }
            }
        }
        return clip;
    }

    public static void UpdateDragPlace()
    {
    }

    public static void EnableDragPlace()
    {
        EditorPanel<AnimationSettingPanel>.instance.setDragObjectPlacePositionGrahic( true);
    }
   
}



/// <summary>
/// Holds a selection as an array whose first element is the active object. selectionChanged is
/// called when the array is replaced by one that differs in length or content.
/// </summary>
public class MicroSelecter<T> where T : class
{
    private T[] dat { get; set; }
    public T[] objects
    {
        get => dat;
        set
        {
            bool ne = false;
            
            if (value != dat)
            {
                // Runs only for a different array instance. Assigning the same array again leaves
                // ne false, so no callback fires.
                ne = ComparerArray(value, dat);
            }

            dat = value;

            if(ne)
            {
                selectionChanged?.Invoke();
            }
        }
    }

    private bool ComparerArray(T[] value, T[] dat)
    {
        // A null on either side counts as a change, so a first selection made while dat is null
        // raises the callback.
        if(value == null || dat == null)
        {
            return true;
        }

        if (value.Length != dat.Length)
        {
            return true;
        }

        for(int i = 0; i < value.Length; i++)
        {
            if(value[i] != dat[i])
            {
                return true;
            } 
        }
        return false;
    }

    public T activeObject {
        get
        {
            if (objects != null && objects.Length > 0)
            {
                return objects[0];
            }
            return default(T);
        }
        set
        {
            // Always wraps the value in a new one-element array. Setting the same object again
            // does not raise the callback because the contents match, and assigning null stores an
            // array holding null.
            objects = new T[1] { value };
        } }

    public System.Action selectionChanged;


    public bool Contains(T obj)
    {
        // Null is never reported as contained, even when the array holds a null entry.
        if (obj == null)
        {
            return false;
        }

        if (objects == null)
            return false;

        for (int i = 0; i < objects.Length; i++)
        {
            if (obj == objects[i])
            {
                return true;
            }
        }
        return false;
    }
}
