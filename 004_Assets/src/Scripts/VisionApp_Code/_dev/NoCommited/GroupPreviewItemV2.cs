/*
 * A list item that previews one canvas in a scrolling group list: it shows a thumbnail, a 1-based
 * index label and selection or hover styling, and its buttons delete the canvas or open its
 * settings. A click on the item focuses the camera on the canvas and selects it, and dragging the
 * item reorders canvases by swapping their GroupIndex values with items near the mouse. All items
 * share the static MouseHoverItems list: each Update adds or removes its own item by the vertical
 * distance to the mouse, and the item being dragged scans that list for swap targets. FixedUpdate
 * works out the visual state and keeps the thumbnail fresh. When an item is not being dragged, it
 * eases toward the slot the controller gives for its DataIndex.
 */
using Common;
using CalraRio.Unity;
using CalraRio.Unity.Common;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vision;

public class GroupPreviewItemV2 : InfinityScrollDragableItem<MonoVisionCanvas>
{
    /// <summary>
    /// Shared by every item and created only by Init, so Init must run before any item's Update or
    /// FixedUpdate touches it.
    /// </summary>
    static List<GroupPreviewItemV2> MouseHoverItems;
    float Py
    {
        get
        {
            return rect.anchoredPosition.y;
        }
    }
    bool MouseYOn
    {
        get
        {
            // Tests only the vertical distance. For example, an item at y=300 with the mouse at
            // y=340 gives 40 < 65, so it counts as hovered whatever the x position is.
            return Mathf.Abs(transform.position.y - UserInputUtility.MousePositionv2.y) < 65;
        }
    }
    public bool Selected
    {
        get
        {
            return VisionApp.Editor.Data.CurrentSelectedCanvas && VisionApp.Editor.Data.CurrentSelectedCanvas.Equals(Data);
        }
    }

    internal static GroupPreviewController controller;
    /// <summary>
    /// 缩略图
    /// </summary>
    public RawImage thumbnail;
    public Text IndeLabel;
    public Image SelectionBackground;
    public Image Outline;
    public Button DeleteButton;

    Vector2 anchorPositionDestinate;

    protected override void Start()
    {
        base.Start();
        // The hover test fails while any settings panel or the color picker is open. The hit box
        // is centred half a height below the transform position: with a 160x90 rect it is true
        // when |dx| < 80 and the mouse lies between 0 and 90 units below the position.
        _mouseOn = () =>
        {
            if (CanvasSettingPanel.IsOn) return false;
            if (Evravel.ColorPicker.IsOn) return false;
            if (MainSettingPanel.singleton.isOn) return false;
            if (!gameObject.activeInHierarchy) return false;
            Vector2 delta = Input.mousePosition - transform.position;
            delta.y += rect.sizeDelta.y / 2;
            delta = MonoHelper.abs(delta);
            return delta.x < rect.sizeDelta.x / 2 && delta.y < rect.sizeDelta.y / 2;
        };
        OverrideTarget(transform as RectTransform);
        DeleteButton.onClick.AddListener(DeleteThisMVCANVAS);
        // Applies the initial colours and font before FixedUpdate has recorded any state change.
        OnItemStateChanged();
        m_ShowSetting.onClick.AddListener(ShowCanvasSetting);
    }

    [SerializeField]
    private Button m_ShowSetting;

    protected override void Update()
    {
        if (VisionApp.Block2DEditor) return;
        if (!Data || Data.MarkAsDestroyed) return;//已经无效了
        HandleHoverEvents();
        ClickToAlignCanvasView();

        // Dragging and slot animation are paused until the canvas settings panel is closed and
        // SetOffTimeSpacing exceeds 2. While GPILocker is set, the base drag handling is skipped
        // and the drag flag is cleared, so the item just slides back to its slot.
        if (CanvasSettingPanel.SetOffTimeSpacing > 2 && !CanvasSettingPanel.IsOn)
        {
            if (!GPILocker)
                base.Update();
            else
                DownInVisibleArea = false;
            DragSwapAndAnimatePosition();
        }
    }

    void ShowCanvasSetting()
    {
        // Cancels a click-to-align armed by the same press, so opening settings does not also
        // select the canvas through ClickToAlignCanvasView.
        m_MarkAsToAlign = false;
        CameraView.Singleton.FocusTo(Data.GetObservationPoint(), 1f);
        // The panel is placed 60 units below this item's screen y.
        CanvasSettingPanel.SetOn(transform.position.y - 60, Data);
    }

    /// <summary>
    /// Set by a mouse-down over this item and consumed by the next single click in
    /// ClickToAlignCanvasView.
    /// </summary>
    bool m_MarkAsToAlign = false;

    /// <summary>
    /// Set on a swap target for 0.2 s so that a dragged item passing over it does not swap with it
    /// again on every frame.
    /// </summary>
    bool LockExchange = false;

    /// <summary>
    /// False while a thumbnail capture is in flight. New captures wait until the callback sets it
    /// back, and none start until SetData's first capture completes.
    /// </summary>
    bool renewDone = false;


    void FixedUpdate()
    {
        if (!Data || Data.MarkAsDestroyed) return;//已经无效了
        if (MouseOn)
        {
            if (Selected)
            {
                lastFrameState = ItemState.SelectedHover;
            }
            else
            {
                lastFrameState = ItemState.Hover;
            }
        }
        else
        {
            if (Selected)
                lastFrameState = ItemState.Select;
            else
                lastFrameState = ItemState.Normal; ;
        }
        // The nested if means a refresh happens every frame while hovered, or every 30th frame
        // otherwise, and in both cases only once the previous capture has finished.
        if (MouseOn == true || Time.frameCount % 30 == 0)
            if (renewDone) RefreshThumbnail();
    }

    private void OnItemStateChanged()
    {
        // Cross-fades to blue when selected and to transparent otherwise over 0.25 s, ignoring
        // time scale.
        SelectionBackground.CrossFadeColor(Selected ? new Color(0.3764706f, 0.572549f, 0.9058824f, 1f) : new Color(0f, 0f, 0f, 0f), 0.25f, true, true);
        Outline.CrossFadeAlpha(MouseOn ? 0.75f : 0f, 0.225f, true);

        IndeLabel.color = Selected ? Color.white : new Color(0.3764f, 0.3764f, 0.3764f, 1f);
        IndeLabel.fontStyle = Selected ? FontStyle.Bold : FontStyle.Normal;
    }

    /// <summary>
    /// Write-only. OnItemStateChanged runs only when the state actually changes, and it reads
    /// Selected and MouseOn directly, not the stored value.
    /// </summary>
    private ItemState lastFrameState
    {
        set
        {
            if (_lastFrameState != value)
            {
                OnItemStateChanged();
                _lastFrameState = value;
            }
        }
    }
    private ItemState _lastFrameState;

    enum ItemState
    {
        Normal, Hover, Select, SelectedHover
    }

    /// <summary>
    /// Removes the listeners that Start added.
    /// </summary>
    protected override void OnDestroy()
    {
        DeleteButton.onClick.RemoveListener(DeleteThisMVCANVAS);
        m_ShowSetting.onClick.RemoveListener(ShowCanvasSetting);
    }

    /// <summary>
    /// Static, so a delete on any item blocks deletes on every item for 0.5 s.
    /// </summary>
    static float freezingTime = 0f;
    void DeleteThisMVCANVAS()
    {
        if (Time.time < freezingTime) return;//防止连点
        if (Data)
        {
            freezingTime = Time.time + 0.5f;
            // Deletes through VisionApp.History, then clears the selection and ends any drag on
            // this item.
            VisionApp.History.Destroys(Data);
            VisionApp.Selecter.ManaulCancelSelect();
            DownInVisibleArea = false;
        }
    }

    void DragSwapAndAnimatePosition()
    {
        if (DownInVisibleArea)
        {
            transform.SetAsLastSibling();//顶置
            Vector2 poss = rect.anchoredPosition;
            // While dragged, x is pinned to 87 so the item stays in the list column.
            poss.x = 87;
            rect.anchoredPosition = poss;
            //寻找交换目标
            if (MouseHoverItems.Contains(this))
                MouseHoverItems.Remove(this);
            for (int i = 0; i < MouseHoverItems.Count; i++)
            {
                // The difference is signed. With Py=100, an item at 70 gives 30 and swaps, one at
                // 40 gives 60 and does not, and one at 150 gives -50 and swaps.
                if (Py - MouseHoverItems[i].Py < 45)
                    TrySawpWith(MouseHoverItems[i]);
            }
        }
        else
        {
            // Moves 25% of the remaining distance each frame. Going from y=0 to y=-100 gives -25,
            // then -43.75, and so on.
            anchorPositionDestinate = controller.GetIndexLocation(DataIndex);
            rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, anchorPositionDestinate, 0.25f);
        }
    }

    void ClickToAlignCanvasView()
    {
        if (!Data || Data.MarkAsDestroyed) return;//已经无效了
        // Arms only when the press lands on this item and the controller reports the mouse over
        // the list.
        if (UserInputUtility.GetDown(0) && MouseOn && controller.MouseOn)
        {
            m_MarkAsToAlign = true;
        }

        if (m_MarkAsToAlign)
        {
            if (UserInputUtility.SingleClick)
            {
                m_MarkAsToAlign = false;
                CameraView.Singleton.FocusTo(Data.GetObservationPoint(), 1f);
                VisionApp.Selecter.ManaulSelect(Data);
            }
        }
    }

    /// <summary>
    /// 更新鼠标悬停的物体列表
    /// </summary>
    void HandleHoverEvents()
    {
        // Keeps this item's membership in the shared hover list in step with MouseYOn.
        if (MouseYOn)
        {
            if (!MouseHoverItems.Contains(this))
            {
                MouseHoverItems.Add(this);
            }
        }
        else
        {
            if (MouseHoverItems.Contains(this))
            {
                MouseHoverItems.Remove(this);
            }
        }
    }

    void TrySawpWith(GroupPreviewItemV2 swapitem)
    {
        if (swapitem.LockExchange) return;

        // Swaps the two GroupIndex values. For example, this=3 and target=5 becomes this=5 and
        // target=3, and only the target is locked for 0.2 s.
        int IndexHere = swapitem.Data.canvas.GroupIndex;
        swapitem.Data.canvas.GroupIndex = Data.canvas.GroupIndex;
        swapitem.LockExchange = true;
        CoroutineHelper.DoInLater(() =>
        {
            swapitem.LockExchange = false;
        }, 0.2f);
        Data.canvas.GroupIndex = IndexHere;
    }

    void TryInsertTo(GroupPreviewItemV2 swapitem)
    {
        if (swapitem.LockExchange) return;
        // Inserts this item's data at the target's position in the controller data, passing true
        // when this item currently sits earlier. Even if the target is missing, it still renumbers
        // DisplayIndex as 1..n.
        var target = this.Data;
        var data = controller.GetData();
        int swapitemIndex = data.IndexOf(swapitem.Data);
        if (swapitemIndex == -1)
        {
            Debug.LogError("查找数据不正确");
        }
        else
            data.InsertInto(swapitemIndex, Data, DataIndex < swapitem.DataIndex);
        for (int i = 0; i < data.Length; i++)
            data[i].DisplayIndex = 1 + i;
    }

    void RefreshThumbnail()
    {
        renewDone = false;
        // Captures a 140x90 view of the canvas's observation point. The callback installs the
        // texture and allows the next refresh.
        CameraScreenShoter.I.CaptureScreen(Data?.GetObservationPoint(), new Vector2Int(140, 90),
            (t) =>
            {
                thumbnail.texture = t;
                renewDone = true;
            });
    }

    internal override void SetData(int key, MonoVisionCanvas value)
    {
        Data = value;
        DataIndex = key;
        // The label is 1-based: key 0 shows "1".
        IndeLabel.text = (key + 1).ToString();
        // Snaps straight to the slot with no easing when new data is assigned.
        rect.anchoredPosition = controller.GetIndexLocation(DataIndex);
        RefreshThumbnail();
        name = "Prefab." + DataIndex;

        OnItemStateChanged();
    }

    internal override void SetIndex(int key)
    {
        base.SetIndex(key);
        IndeLabel.text = (key + 1).ToString();
        name = "Prefab." + DataIndex;

        OnItemStateChanged();
    }

    /// <summary>
    /// 在List初始化的时候被调用
    /// </summary>
    internal static void Init()
    {
        // Replaces the shared list, dropping any items registered before.
        MouseHoverItems = new List<GroupPreviewItemV2>();
    }

    /// <summary>
    /// Static switch for all items. When true, every item skips base drag handling and drops its
    /// drag state.
    /// </summary>
    internal static bool GPILocker;
}
