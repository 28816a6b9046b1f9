/*
 * Orders VisionItem objects ascending by GroupIndex when passed to a sort.
 */
using System;
using System.Collections.Generic;
using Vision.Module;

class VisionItemSortGindex : IComparer<VisionItem>
{
    public int Compare(VisionItem x, VisionItem y)
    {
        return x.GroupIndex.CompareTo(y.GroupIndex);
    }
}
