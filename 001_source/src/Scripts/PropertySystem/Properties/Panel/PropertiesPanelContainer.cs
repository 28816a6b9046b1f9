/*
 * Wraps a list of IProperty as an IList that also carries its own cursor. A caller can pull
 * properties one by one with MoveNext, Current and DrawNext. foreach and GetEnumerator walk the
 * list through a separate List enumerator that never moves that cursor.
 */
using System.Collections;
using System.Collections.Generic;

public class PropertiesPanelContainer : IPropertiesContainer, IList<IProperty>, IEnumerator<IProperty>
{
    List<IProperty> m_Dats;

    public PropertiesPanelContainer()
    {
        m_Dats = new List<IProperty>();
        // -1 means before the first item; the first MoveNext moves to 0.
        m_CurrentPosition = -1;
    }

    public IProperty this[int index] { get => m_Dats[index]; set => m_Dats[index] = value; }
    public ICollection<IProperty> properties => m_Dats;

    /// <summary>
    /// Past the end, where the position equals Count, the list indexer throws.
    /// </summary>
    public IProperty Current => this[CurrentPosition];
    public int Count => m_Dats.Count;

    #region postionImp

    protected int m_CurrentPosition { get; set; }

    /// <summary>
    /// Reading this before any MoveNext writes 0 back, so the next MoveNext lands on index 1 and
    /// skips the first item.
    /// </summary>
    public int CurrentPosition
    {
        get
        {
            if (m_CurrentPosition < 0)
                m_CurrentPosition = 0;
            return m_CurrentPosition;
        }
    }

    #endregion

    public bool IsReadOnly => false;

    object IEnumerator.Current => Current;

    public void Add(IProperty item)
    {
        this.m_Dats.Add(item);
    }

    public void AddRange(IEnumerable<IProperty> collection)
    {
        m_Dats.AddRange(collection);
    }

    public void Clear()
    {
        m_Dats.Clear();
    }

    public bool Contains(IProperty item)
    {
        return m_Dats.Contains(item);
    }

    public void CopyTo(IProperty[] array, int arrayIndex)
    {
        m_Dats.CopyTo(array, arrayIndex);
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Example with two items after Reset: returns item 0, then item 1, then null, and keeps
    /// returning null while the position keeps growing.
    /// </summary>
    public IProperty DrawNext()
    {
        return MoveNext() ? Current : null;
    }

    public IEnumerator<IProperty> GetEnumerator()
    {
        return m_Dats.GetEnumerator();
    }

    public int IndexOf(IProperty item)
    {
        return m_Dats.IndexOf(item);
    }

    public void Insert(int index, IProperty item)
    {
        m_Dats.Insert(index, item);
    }

    public bool MoveNext()
    {
        m_CurrentPosition += 1;
        return m_CurrentPosition < m_Dats.Count;
    }

    public bool Remove(IProperty item)
    {
        return m_Dats.Remove(item);
    }

    public void RemoveAt(int index)
    {
        m_Dats.RemoveAt(index);
    }

    public void Reset()
    {
        m_CurrentPosition = -1;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return m_Dats.GetEnumerator();
    }
}
