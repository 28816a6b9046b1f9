/*
 * One thumbnail card in the reorderable play-queue list of MonoVisionCanvas entries. SetData
 * captures a 146×86 preview from the canvas's observation point and snaps the card to its slot.
 * After that, the card eases toward the slot the list controller gives for its indexTemp. When a
 * card is dragged over another card that has been hovered for more than half a second, the
 * controller swaps the two and renumbers indexTemp on all cards. Flush later commits indexTemp to
 * DataIndex and to the shown number.
 */
using UnityEngine;
using UnityEngine.UI;


public class MonoCanvasPreviewItem : InfinityScrollDragableItem<MonoVisionCanvas>
{
    /// <summary>
    /// Marked obsolete with error set to true, so any use fails to compile.
    /// </summary>
    [System.Obsolete("using canvas stay time instead", true)]
    internal static float StageTime;
    MonoCanvasPreviewList controller => MonoCanvasPreviewList.singleton;

    /// <summary>
    /// Shared by all cards, so at most one card is the hover target at a time.
    /// </summary>
    static MonoCanvasPreviewItem Hovered;
    float hoverEnterTime;

    public RawImage img;
    public Text IndexLabel;
    public Text StayTimeLabel;

    readonly Vector2Int size = new Vector2Int(146, 86);

    float hoveredTime => this == Hovered ? Time.time - hoverEnterTime : 0;

    Vector2 Destination;
    internal int indexTemp;

    protected override void Awake()
    {
        base.Awake();
        Time.timeScale = 1;
    }

    protected override void Update()
    {
        base.Update();

        if (Time.frameCount % 4 == 0) {  GetSetDestination(); };
        (this as UnityEngine.Object).name = $"MonoCanvas Preview {DataIndex}:{indexTemp}";
        if (DownInVisibleArea)
        {
            //反复调整，确保在下台面的层级永远靠前防止挡住屏幕
            this.transform.SetAsLastSibling();
            if (Hovered)
            {
                TrySwapWithHovered();
            }
        }
        else
        {
            // Moves 12.5% of the remaining distance each frame: a card 80 units from its slot is
            // 70 away after one frame.
            base.rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, Destination, 0.125f);

            if (MouseOn && Hovered != this)
            {
                Hovered = this;
                // Restarting the timer on entry means a dragged card must stay over this card for
                // 0.5 s before a swap.
                hoverEnterTime = Time.time; // Update the hover timmer
            }
            else if (!MouseOn && Hovered == this) // Return back to the Null stats;
            {
                Hovered = null;
            }
        }
    }

    private void FixedUpdate()
    {
        StayTimeLabel.text = string.Format("停留时间{0} s", Data?.canvas?.StayTime);
    }

    /// <summary>
    /// 记录理论的下标位置
    /// </summary>
    /// <param name="i"></param>
    internal void SetIndexTemp(int i)
    {
        if (i != indexTemp)
        {
            this.Destination = controller.GetIndexLocation(indexTemp);
            indexTemp = i;
        }
    }

    /// <summary>
    ///  提交
    /// </summary>
    internal void Flush()
    {
        // 刷新DataIndex到理论值
        this.DataIndex = indexTemp;
        // 刷新显示的下标
        this.Data.DisplayIndex = indexTemp + 1;
        // 刷新显示面板
        IndexLabel.text = Data.DisplayIndex.ToString();
    }

    private void TrySwapWithHovered()
    {
        if (Hovered && Hovered != this && Hovered.hoveredTime > .5f)
        {
            // Restarting the target's timer makes the next swap wait another half second instead
            // of repeating every frame.
            Hovered.hoverEnterTime = Time.time;
            controller.SwapIndex(indexTemp, Hovered.indexTemp);
        }
    }

    private void GetSetDestination()
    {
        if (controller)
        {
            Destination = controller.GetIndexLocation(indexTemp);
            return;
        }
    }

    internal override void SetData(int key, MonoVisionCanvas value)
    {
        base.SetData(key, value);
        (this as UnityEngine.Object).name = $"MonoCanvas Preview {DataIndex}";
        indexTemp = key;
        CameraScreenShoter.I.CaptureScreen(value.GetObservationPoint(), size, (texture) =>
        {
            img.texture = texture;
        });

        if (controller)
        {
            // Snaps straight to the slot so a newly bound card does not animate in from an old
            // position.
            rect.anchoredPosition = controller.GetIndexLocation(indexTemp);
        }
        else
        {
            Debug.LogWarning("Controller is null ,could not Animate any movement.");
        }
        this.IndexLabel.text = value.DisplayIndex.ToString();
    }

    internal override void SetIndex(int key)
    {
        base.SetIndex(key);
    }
}
