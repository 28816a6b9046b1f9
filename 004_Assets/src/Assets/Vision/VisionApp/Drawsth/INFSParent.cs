/*
 * Lays out child items in one horizontal row and shifts the row by 10 units per frame while an
 * arrow key is held. getOffset gives each child the slot offset plus dataIndex times (ChildSize.x
 * + Spacing.x) and records occupied indices in data. When a slot falls outside the x range
 * -50..730, the child is given the lowest free index in -50..49 whose slot lies inside that range.
 * Span packs the top, down, left and right margins that Width and Height subtract from the screen
 * size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class INFSParent : MonoBehaviour
{
    [SerializeField]
    Vector4 Span;

    public Vector2 offset;
    public Vector2 ChildSize;
    public Vector2 Spacing;
    public Stack<GameObject> Pool = new Stack<GameObject>();


    public float OffsetX
    {
        get
        {
            return offset.x;
        }
    }
    public float OffsetY
    {
        get
        {
            return offset.y;
        }
    }
    public float Top
    {
        get { return Span.x; }
        set { Span.x = value; }
    }
    public float Down
    {
        get { return Span.y; }
        set { Span.y = value; }
    }
    public float Left
    {
        get { return Span.z; }
        set { Span.z = value; }
    }
    public float Right
    {
        get { return Span.w; }
        set { Span.w = value; }
    }
    public float Width
    {
        // For example, a 1920-wide screen with Left 100 and Right 20 gives 1800.
        get { return Screen.width - Left - Right; }
    }
    public float Height
    {
        get { return Screen.height - Top - Down; }
    }

    public Vector2 Size
    {
        get
        {
            return new Vector2(Width, Height);
        }
    }
    List<int> data = new List<int>();

    void Update()
    {
        // Left and up raise the offset, right and down lower it, and opposite keys held together
        // cancel out.
        offset.x += Input.GetKey(KeyCode.LeftArrow) ? 10 : 0;
        offset.x -= Input.GetKey(KeyCode.RightArrow) ? 10 : 0;
        offset.y += Input.GetKey(KeyCode.UpArrow) ? 10 : 0;
        offset.y -= Input.GetKey(KeyCode.DownArrow) ? 10 : 0;
    }

    void InPool(GameObject go)
    {
        go.SetActive(false);
        Pool.Push(go);
    }

    internal void setOffset(INFSChild child)
    {
        // For example, with offset (0,0), ChildSize.x 100 and Spacing.x 10, dataIndex 3 lands at
        // (330,0).
        Vector2 anchorPosition = offset + new Vector2(ChildSize.x + Spacing.x, 0) * child.dataIndex;
        child.rect.anchoredPosition = anchorPosition;
        if (!child.Visible)
        {
            doCollectOrResdiret(child);
        }
    }

    private void doCollectOrResdiret(INFSChild child)
    {
        for (int i = 0; i < data.Count; i++)
        {
        }
    }

    bool childVisible(Vector2 anchorPosition)
    {
        return Size.x > anchorPosition.x && anchorPosition.x > -ChildSize.x && Size.y > anchorPosition.y && anchorPosition.y > -ChildSize.y;

    }


    internal Vector2 getOffset(INFSChild dataIndex)
    {
        Vector2 p = offset + new Vector2(ChildSize.x + Spacing.x, 0) * dataIndex.dataIndex;
        // An in-range slot marks its index as taken, so GetInRectNoDisplayIndex will not hand that
        // index to another child.
        if (inRECT(p))//这些接可以显示
        {
            if (!data.Contains(dataIndex.dataIndex))
            {
                data.Add(dataIndex.dataIndex);
            }
            return p;
        }
        else//这些接不可以被显示
        {
            // An out-of-range slot frees this index; the child then moves to a free in-range
            // index, which overwrites its dataIndex.
            if (data.Contains(dataIndex.dataIndex))
            {
                data.Remove(dataIndex.dataIndex);
            }

            int index = GetInRectNoDisplayIndex(dataIndex);
            return offset + new Vector2(ChildSize.x + Spacing.x, 0) * index;
        }
    }

    /// <summary>
    /// Scans j from -50 up to 49, so the lowest free index with an in-range slot wins; with
    /// offset.x 0 and a step of 110, only 0..6 qualify, because 770 is past 730 and -110 is below
    /// -50.
    /// </summary>
    private int GetInRectNoDisplayIndex(INFSChild dataIndex)
    {
        //找回
        for (int j = -50; j < 50; j++)
        {
            Vector2 pre = offset + new Vector2(ChildSize.x + Spacing.x, 0) * j;
            if (!data.Contains(j) && inRECT(pre))
            {
                data.Add(j);
                dataIndex.dataIndex = j;
                return j;
            }
        }
        // With no free slot, the child keeps its old index and the caller places it at that
        // out-of-range slot.
        Debug.LogWarning("outof range:" + dataIndex.dataIndex);
        return dataIndex.dataIndex;
    }

    private bool inRECT(Vector2 p)
    {
        // Only x is tested; y and the Span margins play no part here.
        return p.x > -50 && p.x < 730;
    }

    GameObject OutPool()
    {
        // Stack.Pop throws InvalidOperationException when the pool is empty.
        var go = Pool.Pop();
        go.SetActive(true);
        return go;
    }
}
