/*
 * Two abstract list bases place the items of an array on a grid of equal cells. They keep
 * GameObjects only for items whose cell centre falls inside the screen area and park the rest on a
 * stack for reuse. Redisplay pulls the array from GetData and maps each visible index to its
 * value. It then recycles displayed items that no longer match a visible value and fills the
 * remaining visible indices from the stack or from CreateItemPreview. Cell positions include
 * DynamicOffset, which the draggable variant's MouseScroll eases toward a target taken from its
 * vertical scrollbar, so a Redisplay after MouseScroll places items at the new offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class InfinityScrollDragableListBase<T> : UIBehaviour
{
    private RectTransform _rectdat;
    private InfinityScrollDragableItem<T> prefab;

    public Vector2 childSize;
    public Vector2 Spacing;
    public Vector2 ConstOffset;
    public Vector2 DynamicOffset;
    [Header("如果同时锁定Row和Column,生效的只有Row")]
    public bool LockRow = false;
    public int Row;
    [SerializeField] protected Scrollbar viewScrollbarY;

    /// <summary>
    /// Margins cut from the screen: left and right narrow DisplayWidth, top and bottom shorten
    /// DisplayHeight.
    /// </summary>
    [Tooltip("屏幕空白区域大小yw ,xz")]
    [SerializeField] private RectOffset ScreenBlank;
    #region|| Property ||
    public RectTransform Rect
    {
        get
        {
            if (!_rectdat)
            {
                return _rectdat = transform as RectTransform;
            }
            return _rectdat;
        }
    }

    public float DisplayWidth
    {
        get { return Screen.width - ScreenBlank.left - ScreenBlank.right; }
    }
    public float DisplayHeight
    {
        get { return Screen.height - ScreenBlank.top - ScreenBlank.bottom; }
    }
    /// <summary>
    /// Y of the cell one past the last item with DynamicOffset taken out, set by Redisplay so it
    /// stays put while scrolling; BottomY adds one cell height plus spacing back.
    /// </summary>
    private float bottomY;
    private float BottomY
    {
        get { return bottomY + childSize.y + Spacing.y; }
    }

    protected Vector2 destination;
    /// <summary>
    /// Scroll range, never negative: with childSize.y 100, zero offsets, BottomY -1160 and
    /// DisplayHeight 800 it is 100 + 1160 - 800 = 460.
    /// </summary>
    private float scrollable
    {
        get
        {
            return Mathf.Clamp(childSize.y + ConstOffset.y + VerticalScrollFixed - BottomY - DisplayHeight, 0, float.PositiveInfinity);
        }
    }
    protected virtual float VerticalScrollFixed => 0;

    /// <summary>
    /// Has no setter, so it stays 0 unless a subclass overrides it, and at 0 MouseScroll neither
    /// eases DynamicOffset nor lets the wheel move the scrollbar.
    /// </summary>
    protected virtual float MouseSensetive { get; }
    public virtual bool MouseOn => false;
    private CanvasGroup alphaGroup;
    [SerializeField] private float testValue;
    #endregion

    #region|| Method||
    /// <summary>
    /// Returns at once when GetData gives null, leaving the shown items untouched. Each displayed
    /// item is either kept and re-indexed or deactivated and pushed onto Nouseyet, and every
    /// visible index not yet covered gets a pooled or newly created item.
    /// </summary>
    public void Redisplay()
    {
        var range = new Dictionary<int, T>();
        T[] datSource = GetData();
        if (datSource == null) return;

        // Index Length is the cell after the last item, so this is the content's lower edge, and
        // subtracting DynamicOffset.y makes it independent of the current scroll.
        bottomY = GetIndexLocation(datSource.Length).y - DynamicOffset.y;
        for (int i = 0; i < datSource.Length; i++)
        {
            if (InDisplayArea(i))
                range.Add(i, datSource[i]);
        }
        var pick = new List<InfinityScrollDragableItem<T>>();//挑出来等待回收的对象
        // Items whose data is still visible get the index TryGetPair finds for that value; all
        // others are marked for recycling.
        foreach (var item in alreadyDisplay)
        {
            if (range.ContainsValue(item.Data))
            {//已经部分渲染的
                if (range.TryGetPair((skvp) => skvp.Value.Equals(item.Data), out KeyValuePair<int, T> pair))
                {
                    item.SetIndex(pair.Key);
                }
            }
            else
            {//不再显示区域的
                // ||下面这行不能删
                pick.Add(item);
            }
        }

        // This pass also marks items whose own DataIndex has left the area and strikes each
        // matched value from range, so range keeps only indices that still need an item.
        foreach (var item in alreadyDisplay)
        {
            //上下范围之外的
            if (!InDisplayArea(item.DataIndex) && !pick.Contains(item))
            {
                pick.Add(item);
            }

            //这里也要同时删除在范围里已经渲染的部分
            try
            {
                if (range.TryGetPair((kvp) => item.Data.Equals(kvp.Value), out KeyValuePair<int, T> pair))
                {
                    range.Remove(pair.Key);
                }
            }
            catch (NullReferenceException)
            {
                // A null Data ends the method here, before any recycling or creation has happened.
                Debug.LogWarning(string.Format("Dict {0},Item:{1},Data:{2},P:{3}", range != null, item != null, item.Data != null, false));
                Debug.LogError(new System.Diagnostics.StackTrace());
                return;
            }
        }

        foreach (var item in pick)
        {//回收不需要显示的GameObject
            alreadyDisplay.Remove(item);
            item.gameObject.SetActive(false);
            Nouseyet.Push(item);
        }

        // Pooled items are taken first, and CreateItemPreview is called only when the stack is
        // empty.
        foreach (var item in range)
        {
            //在范围里未渲染的
            InfinityScrollDragableItem<T> holder = null;

            if (Nouseyet.Count > 0)
            {
                holder = Nouseyet.Pop();
            }
            else
            {
                holder = CreateItemPreview();
            }
            holder.gameObject.SetActive(true);

            holder.SetData(item.Key, item.Value);
            alreadyDisplay.Add(holder);
        }

    }

    protected virtual bool IsSpecialCollect(T obj)
    {
        return false;
    }


    #region|| Property ||
    protected List<InfinityScrollDragableItem<T>> alreadyDisplay = new List<InfinityScrollDragableItem<T>>();
    protected Stack<InfinityScrollDragableItem<T>> Nouseyet = new Stack<InfinityScrollDragableItem<T>>();
    #endregion
    #endregion
    /// <summary>
    /// Per-call scroll step: the bar length becomes DisplayHeight / BottomY clamped to [0.05, 1],
    /// DynamicOffset moves toward destination, the wheel moves the bar while MouseOn, and
    /// destination is then recomputed from the bar value. Does nothing without a scrollbar.
    /// </summary>
    protected virtual void MouseScroll(bool setdyncmicoffset = true)
    {
        if (!viewScrollbarY) return;

        //过高内容时才有窗口拉动的必要
        viewScrollbarY.size = Mathf.Clamp(DisplayHeight / BottomY, 0.05f, 1);//滑动条长度的设置

        if (!alphaGroup) alphaGroup = GetComponent<CanvasGroup>();
        // Sets this object's CanvasGroup alpha to 0 when the bar size exceeds 0.96, else to 1.
        if (alphaGroup)
            alphaGroup.alpha = viewScrollbarY.size > 0.96f ? 0 : 1; //内容不拉长就隐藏滚动条

        // Each call covers MouseSensetive / 6 × deltaTime of the remaining gap, e.g. 6 / 6 × 0.02
        // = 2% with sensitivity 6 at 50 fps.
        if (setdyncmicoffset)
            DynamicOffset = Vector2.Lerp(DynamicOffset, destination, MouseSensetive / 6f * Time.deltaTime);

        if (MouseOn)
        {//窗口拉动

            viewScrollbarY.value = Mathf.Clamp01(viewScrollbarY.value - (UserInputUtility.GetMouseWheel()) * Time.deltaTime * MouseSensetive);
        }

        // Bar value 0.5 with scrollable 460 gives (0, 230); a positive y offset lifts every cell,
        // bringing lower items into view.
        destination = Vector2.up * viewScrollbarY.value * scrollable;//拖动因子：目的地
        testValue = scrollable;
    }


    public Vector2 GetIndexLocation(int index)
    {
        Vector2Int xy = GetColRow(index);
        return new Vector2(RowPisition(xy.x), ColumnPosition(xy.y));
    }

    /// <summary>
    /// Returns (1-based position within a line, 1-based line number). Row must end up at least 1,
    /// since it divides the index. E.g. DisplayWidth 1000, childSize.x 100, Spacing.x 10: Row = 990
    /// / 110 = 9, and index 20 gives (3, 3).
    /// </summary>
    public Vector2Int GetColRow(int index)
    {
        int col = 0;

        if (!LockRow)//根据容器宽计算每行显示内容数
            Row = (int)((DisplayWidth - Spacing.x) / (childSize.x + Spacing.x));
        //行列式矩阵坐标转 xy
        int row = index % Row + 1;
        col = index / Row + 1;

        return new Vector2Int(row, col);
    }

    public bool InDisplayArea(int index)
    {
        return InDisplayArea(GetIndexLocation(index));
    }

    /// <summary>
    /// Horizontally the whole cell must fit; vertically the centre may sit up to half a cell past
    /// either edge, e.g. childSize 100 and DisplayHeight 800 allow y in (-850, 50).
    /// </summary>
    public virtual bool InDisplayArea(Vector2 location)
    {
        bool hz = location.x >= 0.5f * childSize.x && location.x < DisplayWidth - 0.5f * childSize.x;
        bool vt = location.y < 0.5f * childSize.y && location.y > -DisplayHeight - 0.5f * childSize.y;

        return hz && vt;
    }

    /// <summary>
    /// Centre x of a cell: position 3 with childSize.x 100, Spacing.x 10 and zero offsets is 3 ×
    /// 110 - 50 = 280.
    /// </summary>
    private float RowPisition(int row)
    {
        return row * (Spacing.x + childSize.x) - 0.5f * childSize.x + ConstOffset.x + DynamicOffset.x;
    }

    private float ColumnPosition(int col)
    {
        return -col * (Spacing.y + childSize.y) + 0.5f * childSize.y + ConstOffset.y + DynamicOffset.y;

    }

    //要想创建子container的ClipView，需要使用这种方式
    public abstract InfinityScrollDragableItem<T> CreateItemPreview();
    public abstract T[] GetData();
}

/// <summary>
/// This base never assigns Data or DataIndex itself.
/// </summary>
public abstract class InfinityScrollItem<T> : UIBehaviour
{
    #region|| Property ||
    public T Data { get; set; }
    public int DataIndex { get; set; }
    #endregion


    //逆向操作：值设定项目变化所引发改变的内部状态
    internal abstract void SetData(int key, T value);
}

/// <summary>
/// 注意，这是反向无限列表
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class InfinityScrollListBase<T> : UIBehaviour
{
    private RectTransform _rectdat;
    private InfinityScrollItem<T> prefab;

    public Vector2 childSize;
    public Vector2 Spacing;
    public Vector2 ConstOffset;
    public Vector2 DynamicOffset;
    [Header("如果同时锁定Row和Column,生效的只有Row")]
    public bool LockRow = false;
    public int Row;
    [SerializeField] private Scrollbar viewScrollbarY;
    [SerializeField] private Scrollbar viewScrollBarDisplayY;

    /// <summary>
    /// As a Vector4: x and z narrow DisplayWidth, y and w shorten DisplayHeight.
    /// </summary>
    [Tooltip("屏幕空白区域大小yw ,xz")]
    [SerializeField] private Vector4 ScreenBlank;
    #region|| Property ||
    public RectTransform Rect
    {
        get
        {
            if (!_rectdat)
            {
                return _rectdat = transform as RectTransform;
            }
            return _rectdat;
        }
    }
    public float DisplayWidth
    {
        get { return Screen.width - ScreenBlank.x - ScreenBlank.z; }
    }
    public float DisplayHeight
    {
        get { return Screen.height - ScreenBlank.y - ScreenBlank.w; }
    }
    #endregion

    #region|| Method||
    /// <summary>
    /// Single-pass variant. An already displayed item matching a visible value gets SetData again
    /// with that index, and its entry leaves range at once. Unmatched items are recycled. GetData
    /// must not return null here.
    /// </summary>
    public void Redisplay()
    {
        var range = new Dictionary<int, T>();
        T[] datSource = GetData();
        for (int i = 0; i < datSource.Length; ++i)
        {
            if (InDisplayArea(i))
                range.Add(i, datSource[i]);
        }

        List<InfinityScrollItem<T>> pick = new List<InfinityScrollItem<T>>();//挑出来等待回收的对象
        foreach (var item in alreadyDisplay)
        {
            if (range.TryGetPair((kvp) => kvp.Value.Equals(item.Data), out KeyValuePair<int, T> pair))
            {
                item.SetData(pair.Key, pair.Value);
                range.Remove(pair.Key);
            }
            else
            {
                pick.Add(item);
            }
        }

        foreach (var item in pick)
        {//回收不需要显示的GameObject
            alreadyDisplay.Remove(item);
            item.gameObject.SetActive(false);
            Nouseyet.Push(item);
        }

        foreach (var item in range)
        {
            //范围之外
            InfinityScrollItem<T> holder = null;

            if (Nouseyet.Count > 0)
            {
                holder = Nouseyet.Pop();
            }
            else
            {
                holder = CreateItemPreview();
            }
            holder.gameObject.SetActive(true);

            holder.SetData(item.Key, item.Value);
            alreadyDisplay.Add(holder);
        }
    }

    public Vector2 GetIndexLocation(int index)
    {
        Vector2Int xy = GetColRow(index);
        return new Vector2(RowPisition(xy.x), ColumnPosition(xy.y));
    }

    public Vector2Int GetColRow(int index)
    {
        int col = 0;

        if (!LockRow)//根据容器宽计算每行显示内容数
            Row = (int)((DisplayWidth - Spacing.x) / (childSize.x + Spacing.x));
        //行列式矩阵坐标转 xy
        int row = index % Row + 1;
        col = index / Row + 1;

        return new Vector2Int(row, col);
    }

    public bool InDisplayArea(int index)
    {
        return InDisplayArea(GetIndexLocation(index));
    }

    public bool InDisplayArea(Vector2 location)
    {
        bool hz = location.x >= 0.5f * childSize.x && location.x < DisplayWidth - 0.5f * childSize.x;
        bool vt = location.y < 0.5f * childSize.y && location.y > -DisplayHeight - 0.5f * childSize.y;

        return hz && vt;
    }

    private float RowPisition(int row)
    {
        return row * (Spacing.x + childSize.x) - 0.5f * childSize.x + ConstOffset.x + DynamicOffset.x;
    }

    private float ColumnPosition(int col)
    {
        return -col * (Spacing.y + childSize.y) + 0.5f * childSize.y + ConstOffset.y + DynamicOffset.y;

    }
    #region|| Property ||
    protected List<InfinityScrollItem<T>> alreadyDisplay = new List<InfinityScrollItem<T>>();
    protected Stack<InfinityScrollItem<T>> Nouseyet = new Stack<InfinityScrollItem<T>>();
    #endregion
    #endregion



    //要想创建子container的ClipView，需要使用这种方式
    public abstract InfinityScrollItem<T> CreateItemPreview();
    public abstract T[] GetData();
}
