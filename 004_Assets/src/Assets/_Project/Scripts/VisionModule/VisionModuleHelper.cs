/*
 * Extension methods that treat a VisionGroup as a set of typed lists. Each overload picks the list
 * that matches the item type and works only on that list.
 */
using System.IO.Compression;
using System;

namespace Vision.Module
{
    public static class VisionModuleHelper
    {
        /// <summary>
        /// Does not check for duplicates, so adding the same item twice stores it twice.
        /// </summary>
        public static void Add (this VisionGroup group, VisionImage item)
        {
            group.Images.Add (item);
        }

        public static void Add (this VisionGroup group, VisionVideo item)
        {
            group.Videos.Add (item);
        }

        public static void Add (this VisionGroup group, VisionShape item)
        {
            group.Shapes.Add (item);
        }

        public static void Add (this VisionGroup group, VisionText item)
        {
            group.Texts.Add (item);
        }

        /// <summary>
        /// Empties all four lists. Canvas and ObservationPoint are left unchanged.
        /// </summary>
        public static void Clear (this VisionGroup group)
        {
            group.Images.Clear ();
            group.Texts.Clear ();
            group.Shapes.Clear ();
            group.Videos.Clear ();
        }

        public static bool Contains (this VisionGroup group, VisionImage item)
        {
            return group.Images.Contains (item);
        }

        public static bool Contains (this VisionGroup group, VisionText item)
        {
            return group.Texts.Contains (item);
        }

        public static bool Contains (this VisionGroup group, VisionShape item)
        {
            return group.Shapes.Contains (item);
        }

        /// <summary>
        /// Writes every image from arrayIndex onward. With 3 images and arrayIndex 2, slots 2 to 4
        /// are filled, and an array shorter than 5 throws partway through, after the earlier slots
        /// are written.
        /// </summary>
        public static void CopyTo (this VisionGroup group, VisionImage[] array, int arrayIndex)
        {
            for (int i = 0; i < group.Images.Count; i++) {
                array [i + arrayIndex] = group.Images [i];
            }
        }

        public static void CopyTo (this VisionGroup group, VisionShape[] array, int arrayIndex)
        {
            for (int i = 0; i < group.Shapes.Count; i++) {
                array [i + arrayIndex] = group.Shapes [i];
            }
        }

        public static void CopyTo (this VisionGroup group, VisionText[] array, int arrayIndex)
        {
            for (int i = 0; i < group.Texts.Count; i++) {
                array [i + arrayIndex] = group.Texts [i];
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the item is absent. Otherwise it removes only the
        /// first matching entry.
        /// </summary>
        public static bool Remove (this VisionGroup group, VisionImage item)
        {
            if (group.Images.Contains (item))
                group.Images.Remove (item);
            else
                return false;
            return true;
        }

        public static bool Remove (this VisionGroup group, VisionShape item)
        {
            if (group.Shapes.Contains (item))
                group.Shapes.Remove (item);
            else
                return false;
            return true;
        }

        public static bool Remove (this VisionGroup group, VisionText item)
        {
            if (group.Texts.Contains (item))
                group.Texts.Remove (item);
            else
                return false;
            return true;
        }
    }
}
