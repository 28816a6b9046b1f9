/*
 * Wraps each AnimateInfo as a record for the virtual list, carrying its position, size and 1-based
 * order. AnimationClipsContainer takes its layout settings from an AnimationSettingPanel and
 * renumbers HierarchyIndex after each move.
 */
using System;
using System.Collections.Generic;
using Vision.Animation.Vision;
using UnityEngine;

public class AnimationClipData : IPanelItem, ISizeExistObject2D
{
    internal AnimateInfo AnimateInfo { get; private set; }

    public IYieldableAnimateClip reference => AnimateInfo.animate;

    public VisionAnimateInfo AnimateSource => AnimateInfo.regin;
    internal Vector2 VirtualPosition { get; private set; }
    /// <summary>
    /// The value is truncated to an int, so a y of -82.7 gives -82.
    /// </summary>
    public int VirtualPanelPosition => (int)VirtualPosition.y;
    public Vector2 Size => AnimateClipPreviewItem.PrefabSize;
    public int HierarchyIndex { get; set; }

    public void SetPosition(int x, int y)
    {
        VirtualPosition = new Vector2(x, y);
    }

    internal AnimationClipData(AnimateInfo vacs,int index)
    {
        this.AnimateInfo = vacs;
        this.HierarchyIndex = index;
    }
}

public class AnimationClipDataContainer : DataContainer<AnimationClipData> {

    public AnimationClipDataContainer(AnimationClipData[] objs) : base(objs)
    {
    }
}

public class AnimationClipsContainer : VirtualPanel<AnimationClipData> {

    private AnimationSettingPanel reference;
    private AnimationClipDataContainer dc;

    protected override IRangeProvider range => reference;

    protected override int position => reference.PositionOffset;

    protected override int spacing => reference.Spacing;

    protected override BorderTD border => reference.Border;

    protected override int ItemHeight => reference.ItemHeight;


    protected override DataContainer<AnimationClipData> m_DC => dc;
    public AnimationClipsContainer(AnimationSettingPanel panel,params AnimationClipData[] clips)
    {
        reference = panel;
        dc = new AnimationClipDataContainer(clips);
    }

    internal void Move(AnimationClipData from, AnimationClipData to)
    {
        // The target's index is read before from is removed, so a move downward lands just after
        // to. Example: from at 1 and to at 3 give index 3; removing from shifts to down to 2, and
        // from is inserted after it.
        int index = dc.IndexOf(to);
        dc.Remove(from);
        dc.InsertAt(index, from);
        updateIndexOfItems();
    }

    private void updateIndexOfItems()
    {
        for(int i = 0; i < this.DataContainer.Count; i++)
        {
            // Numbering starts at 1, so the first clip gets 1.
            this.DataContainer[i].HierarchyIndex = i + 1;
        }
    }
}
