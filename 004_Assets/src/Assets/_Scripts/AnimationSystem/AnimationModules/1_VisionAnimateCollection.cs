/*
 * Stores animation descriptors in a list and exposes that list through ICollection, passing each
 * member straight to it. Items keep their insertion order and duplicates are accepted. Remove
 * drops only the first equal item, as List does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace Vision.Animation.Vision
{
    public class VisionAnimateCollection : ICollection<VisionAnimateInfo>
    {
        List<VisionAnimateInfo> animates;
        public VisionAnimateCollection()
        {
            animates = new List<VisionAnimateInfo>();
        }
        public int Count => animates.Count;

        public bool IsReadOnly => false;

        public void Add(VisionAnimateInfo item)
        {
            animates.Add(item);
        }

        public void Clear()
        {
            animates.Clear();
        }

        public bool Contains(VisionAnimateInfo item)
        {
            return animates.Contains(item);
        }

        public void CopyTo(VisionAnimateInfo[] array, int arrayIndex)
        {
            animates.CopyTo(array, arrayIndex);
        }

        public IEnumerator<VisionAnimateInfo> GetEnumerator()
        {
            return animates.GetEnumerator();
        }

        public bool Remove(VisionAnimateInfo item)
        {
            return animates.Remove(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return animates.GetEnumerator();
        }
    }
}
