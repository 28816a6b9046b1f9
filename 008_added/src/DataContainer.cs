/*
 * Wraps a List<T> copied from the given array, and a null array gives an empty list. Indexing,
 * search, insertion, removal and sorting are passed to the list, so later changes to the source
 * array are not seen.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 虚拟列表（VirtualPanel）的数据：按显示顺序排列的条目
/// </summary>
public class DataContainer<T>
{
    readonly List<T> items;

    public DataContainer(T[] objs)
    {
        items = new List<T>(objs ?? new T[0]);
    }

    public int Count => items.Count;
    public T this[int index] => items[index];
    public T PeekAt(int index) => items[index];
    public int IndexOf(T item) => items.IndexOf(item);
    public void Add(T item) => items.Add(item);
    public void AddRange(IEnumerable<T> collection) => items.AddRange(collection);
    public void InsertAt(int index, T item) => items.Insert(index, item);
    public bool Remove(T item) => items.Remove(item);
    public void Clear() => items.Clear();
    public void Sort(Comparison<T> comparison) => items.Sort(comparison);
}
