/*
 * Controller for the play-queue preview list. It holds the active canvas data, builds cards from a
 * hidden prefab template, and keeps redisplaying while Display is set. SwapIndex reorders the
 * cards' tentative indices during a drag, and Flush commits them on every card, so the new order
 * takes effect only when Flush is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Common;
using System;

public class MonoCanvasPreviewList : InfinityScrollDragableListBase<MonoVisionCanvas>
{

    //template
    [SerializeField] MonoCanvasPreviewItem prefab;
    List<MonoVisionCanvas> canvasdatas;

    internal bool Display;
    internal static MonoCanvasPreviewList singleton;

    protected override void Awake()
    {
        singleton = this;
    }

    protected override void Start()
    {
        prefab.gameObject.SetActive(false);
    }

    public void LoadData()
    {
        this.canvasdatas = VisionApp.Editor.Data.CanvasDataActives;
    }

    private void FixedUpdate()
    {
        if (Display)
        {
            this.Redisplay();
        }
    }

    public override InfinityScrollDragableItem<MonoVisionCanvas> CreateItemPreview()
    {
        Debug.Log("Create new Item");
        return Instantiate<MonoCanvasPreviewItem>(prefab, transform);
    }

    public override MonoVisionCanvas[] GetData()
    {
        // ToArray builds a new array on each call, so the list reads a snapshot of canvasdatas.
        return this.canvasdatas.ToArray();
    }

    private class SortMonoCanvasPreviewItem : IComparer<MonoCanvasPreviewItem>
    {
        public int Compare(MonoCanvasPreviewItem x, MonoCanvasPreviewItem y)
        {
            return x.indexTemp.CompareTo(y.indexTemp);
        }
    }

    internal void SwapIndex(int indexTemp1, int indexTemp2)
    {
        // Only active cards are found, and sorting them by indexTemp makes array position match
        // the current tentative order.
        var itemArr = GameObject.FindObjectsOfType<MonoCanvasPreviewItem>();
        List<MonoCanvasPreviewItem> reOrderItemArrs = new List<MonoCanvasPreviewItem>();
        reOrderItemArrs.AddRange(itemArr);
        reOrderItemArrs.Sort(new SortMonoCanvasPreviewItem());
        itemArr = reOrderItemArrs.ToArray();
        // The move is given as a start index and a signed offset: slot 1 to slot 3 passes 1 and 2.
        ArrayHelper.MoveItemIndex(itemArr, indexTemp1, indexTemp2 - indexTemp1);

        for (int i = 0; i < itemArr.Length; i++)
        {
            // Renumbering every card from its new array position keeps indexTemp contiguous from
            // 0.
            itemArr[i].SetIndexTemp(i);
        }
    }

    /// <summary>
    /// 应用排序
    /// </summary>
    internal void Flush()
    {
        var activedItemArr = GameObject.FindObjectsOfType<MonoCanvasPreviewItem>();
        foreach (var item in activedItemArr)
        {
            item.Flush();
        }
    }
}
