/*
 * Base for pooled items in an infinite scroll view. The scroll code gives each item its data index
 * and value through SetData, or only a new index through SetIndex when the value is unchanged.
 * Each frame the item also records whether button 0 went down while MouseOn was true.
 */
using CalraRio.Unity;
using UnityEngine;

/// <summary>
/// 无限滚动视图项
/// </summary>
public abstract class InfinityScrollDragableItem<T> : UserDragMoveObject
{
    /// <summary>
    /// 项对应的数据元素
    /// </summary>
    public T Data { get; set; }

    /// <summary>
    /// 对应下标
    /// </summary>
    public int DataIndex { get; set; }

    /// <summary>
    /// 指标在可视区域内按下
    /// </summary>
    public bool DownInVisibleArea { get; protected set; }

    /// <summary>
    /// 在更新数据时调用的函数
    /// </summary>
    internal virtual void SetData(int key, T value)
    {
        this.DataIndex = key;
        this.Data = value;
    }

    protected override void Update()
    {
        base.Update();
        CheckMouseDownArea();
    }

    /// <summary>
    /// A press over the item sets the flag, and any release clears it, so the flag stays true
    /// during a drag that moves off the item.
    /// </summary>
    protected void CheckMouseDownArea()
    {
        if (UserInputUtility.GetDown(0) && MouseOn)
        {
            DownInVisibleArea = true;
        }
        if (UserInputUtility.GetUp(0))
        {
            DownInVisibleArea = false;
        }
    }

    /// <summary>
    /// 刷新时调用，对应数据不必更新时调用
    /// </summary>
    internal virtual void SetIndex(int key)
    {
        this.DataIndex = key;
    }
}
