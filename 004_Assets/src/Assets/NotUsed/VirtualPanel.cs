/*
 * Lays out a virtual list of items held in a data container that a subclass supplies.
 * UpdateLocations places each item in a vertical column measured down from position.
 * GetInRangeObjects returns the items whose VirtualPanelPosition lies between the range provider's
 * min and max, inclusive. Item height, spacing, border, start position and range all come from
 * abstract members.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class VirtualPanel<T> where T : IPanelItem 
{
    public virtual int OffsetX { get; protected set; }
    public virtual int OffsetY { get; protected set; }

    protected abstract DataContainer<T> m_DC { get; }
    public DataContainer<T> DataContainer { get { return m_DC; } }
    protected abstract IRangeProvider range { get; }

    public void UpdateLocations()
    {
        for (int i = 0; i < m_DC.Count; i++)
        {
            m_DC.PeekAt(i);
            // Item centres step by ItemHeight plus spacing: with height 40, top border 10 and
            // spacing 10, item 0 sits 30 below position and item 2 sits 130 below.
            float curY = ItemHeight * (i+0.5f) + border.top + i * spacing;
            m_DC.PeekAt(i).SetPosition(OffsetX,position - (int)curY + OffsetY);
        }
    }

    protected abstract int position { get; }
    protected abstract int spacing { get; }
    protected abstract BorderTD border { get; }
    protected abstract int ItemHeight { get; }
    public T[] GetInRangeObjects()
    {
        List<T> displayableObjects = new List<T>();
        for (int i = 0; i < m_DC.Count; i++)
        {
            CheckIfVisibleAndDo(m_DC.PeekAt(i), displayableObjects);
        }
        return displayableObjects.ToArray();
    }
    /// <summary>
    /// 获取当前显示在最上方的对象
    /// </summary>
    /// <returns></returns>
    public T GetFirst()
    {
        if (m_DC != null && m_DC.Count > 0)
        {
            return m_DC.PeekAt(0);
        }
        return default;
    }
    /// <summary>
    /// 获取当前显示在最下方的对象
    /// </summary>
    /// <returns></returns>
    public T GetLast()
    {
        if (m_DC != null && m_DC.Count > 0)
        {
            return m_DC.PeekAt(m_DC.Count - 1);
        }
        return default;
    }
    private void CheckIfVisibleAndDo(T t, List<T> toReturn)
    {
        if (t.VirtualPanelPosition >= range.min && t.VirtualPanelPosition <= range.max)
        {
            toReturn.Add(t);
        }
    }
}
