/*
 * Orders VisionItem objects ascending by HierarchyIndex when passed to a sort.
 */
using System;
using System.Collections.Generic;
using Vision.Module;

public class VisionItemHierarchyIndex : IComparer<VisionItem>
{
    public int Compare(VisionItem x, VisionItem y)
    {
        return x.HierarchyIndex.CompareTo(y.HierarchyIndex);
    }
}
