/*
 * Lets a timeline clip be dragged or resized as a UI key in pixels, then writes the result back in
 * seconds. A press records the key's rect and picks Move or a resize from where it landed. Each
 * drag applies the total pointer offset to that recorded rect, clamped to the clip's Range.
 * Release calls OnValidateChannel only if the rect changed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 时间轴通道上按键（片段）的操作：拖动中间移动，拖动两端改变长度
/// </summary>
public enum KeyOperate
{
    None,
    Move,
    ResizeLeft,
    ResizeRight
}

/// <summary>
/// 时间轴通道上的一个按键（片段）：位置是片段中心，宽度是片段长度（VAEditor 的像素/秒换算）；
/// 鼠标悬停时交给尺寸调整框（TimelineChannelKeySizeFilter），拖动时移动或改变长度，松开后写回片段（OnValidateChannel）
/// </summary>
public abstract class TimelineChannelKeyBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField]
    protected float resizeSensertiveRange = 8;
    protected Vector2 anchorPositionOrigin;
    protected Vector2 sizeOrigin;
    private bool locked;

    public bool isHover { get; private set; }
    public bool LockDragMove { get; set; }
    public KeyOperate Operation { get; set; }
    public RectTransform Rect => transform as RectTransform;

    /// <summary>片段可占的时间范围（秒）</summary>
    public abstract RangeProvider Range { get; }

    public void LockLocation() { locked = true; }
    public void UnLockLocation() { locked = false; }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHover = true;
        // A drag passing over the key must not reset the recorded start of the operation.
        if (Operation == KeyOperate.None)
            Record();
        if (VAEditor.ChannelKeySizeFilter)
            VAEditor.ChannelKeySizeFilter.SetOn(this);
        PointerEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHover = false;
        PointerExit();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Record();
        UpdateOperate(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (locked) return;
        // The offset is the total since the press and is applied to the recorded rect, so drag
        // events do not accumulate.
        float dx = eventData.position.x - eventData.pressPosition.x;
        Vector2 pos = anchorPositionOrigin, size = sizeOrigin;
        float min = VAEditor.GetWidthByTimespan(Range.min), max = VAEditor.GetWidthByTimespan(Range.max);
        switch (Operation)
        {
            case KeyOperate.Move:
                if (LockDragMove) return;
                // The centre stays between min + w/2 and max − w/2; e.g. min 0, max 100 and width
                // 40 keep it in 20..80. If the key is wider than the range, it pins to the left
                // bound.
                pos.x = Mathf.Clamp(pos.x + dx, min + size.x / 2, Mathf.Max(min + size.x / 2, max - size.x / 2));
                break;
            case KeyOperate.ResizeLeft:
                // The right edge stays fixed: centre 50 and width 40 give right 70, and dragging
                // 30 px left makes width 70, the most allowed when min is 0, with centre 35.
                float right = pos.x + size.x / 2;
                size.x = Mathf.Clamp(size.x - dx, 0, right - min);
                pos.x = right - size.x / 2;
                break;
            case KeyOperate.ResizeRight:
                float left = pos.x - size.x / 2;
                size.x = Mathf.Clamp(size.x + dx, 0, max - left);
                pos.x = left + size.x / 2;
                break;
            default:
                return;
        }
        Rect.anchoredPosition = pos;
        Rect.sizeDelta = size;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Operation != KeyOperate.None && (Rect.anchoredPosition != anchorPositionOrigin || Rect.sizeDelta != sizeOrigin))
            OnValidateChannel();
        Operation = KeyOperate.None;
    }

    private void Record()
    {
        anchorPositionOrigin = Rect.anchoredPosition;
        sizeOrigin = Rect.sizeDelta;
    }

    /// <summary>按按下的位置决定操作：离两端 resizeSensertiveRange 像素以内改变长度，否则移动</summary>
    protected virtual void UpdateOperate(PointerEventData pointer)
    {
        float offset = pointer.position.x - (anchorPositionOrigin.x + VAEditor.TotalGUIOffset + 252);
        // A press within resizeSensertiveRange of an edge resizes: width 100 and offset 45 leave 5
        // ≤ 8, so ResizeRight. Keys under 16 px wide never move.
        if (sizeOrigin.x / 2 - Mathf.Abs(offset) > resizeSensertiveRange)
            Operation = KeyOperate.Move;
        else
            Operation = offset > 0 ? KeyOperate.ResizeRight : KeyOperate.ResizeLeft;
    }

    protected virtual void PointerEnter() { }
    protected virtual void PointerExit() { }

    /// <summary>按键的位置或长度改变后调用</summary>
    protected virtual void OnValidateChannel() { }
}

/// <summary>
/// 引用一个时间片段的按键：松开后把按键的位置与宽度写回片段，后一片段留在原处
/// </summary>
public abstract class TimelineChannelKey<T> : TimelineChannelKeyBase where T : TimeChannelClip
{
    public T Reference { get; set; }

    public override RangeProvider Range => new RangeProvider
    {
        min = Reference?.Prior?.End ?? 0,
        max = Reference?.Next?.Start ?? VAEditor.Time.Length
    };

    protected override void OnValidateChannel()
    {
        // Next's start is captured before this clip changes; Next's Offset then becomes the gap
        // from this clip's new End to that start.
        float nextStart = Reference.Next?.Start ?? 0;
        float length = VAEditor.GetTimespanByWidth(Rect.sizeDelta.x);
        // Shifts Offset so that Start equals the centre's time minus half the new length.
        Reference.Offset += VAEditor.GetTimespanByWidth(Rect.anchoredPosition.x) - length / 2 - Reference.Start;
        Reference.SetLength(length);
        if (Reference.Next != null)
            Reference.Next.Offset = nextStart - Reference.End;
    }
}
