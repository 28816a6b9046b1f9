/*
 * Parent of a scroll view that holds a data list and checks visibility and child size for each
 * data index. It pops and pushes DataBinder items.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IINFSParent<T>
{
    Vector2 childSize { get; set; }
    List<T> DataCollection { get; set; }
    List<DataBinder<T>> AlreadyDisplay { get; }
    Vector2 getChildSize(int dataIndex);
    bool Visible(int dataIndex);
    DataBinder<T> POP();
    void PUSH(DataBinder<T> go);
}
