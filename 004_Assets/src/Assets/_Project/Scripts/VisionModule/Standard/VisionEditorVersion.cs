/*
 * Four-part editor version number plus a release mark. toInt packs the parts into one integer, and
 * Equals, Compare, > and < all use that integer. == and != compare the five fields one by one and
 * treat null. ToString leaves out trailing zero parts, except for Release, which always prints
 * three parts and the patch.
 */
using System.Collections.Generic;

namespace Vision.Module
{
    /// <summary>
    /// 魅演3D编辑器生产的产品的版本格式
    /// </summary>
    public class VisionEditorVersion : IComparer<VisionEditorVersion>
    {
        const string contrlName = "魅演3D";
        const string visionformar = "魅演3D 2020 v ";

        #region 三级版本号
        /// <summary>
        /// 首版版本号
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// 升级版版本号
        /// </summary>
        public int Topic { get; set; }
        /// <summary>
        /// 稳定版版本号
        /// </summary>
        public int Fixed { get; set; }
        /// <summary>
        /// 补丁版本号
        /// </summary>
        public int Patch { get; set; }
        /// <summary>
        /// 版本标记
        /// </summary>
        public VersionMark Mark { get; set; }

        #endregion

        #region 构造函数
        public VisionEditorVersion ()
        {
            Version = 0;
            Topic = 0;
            Fixed = 0;
            Patch = 0;
            Mark = VersionMark.Alpha;
        }

        /// <summary>
        /// Parts that are not given default to 0, and the mark defaults to Alpha.
        /// </summary>
        public VisionEditorVersion (int version, int topic)
        {
            createVisionEditorVersion (version, topic, 0, 0, VersionMark.Alpha);
        }

        public VisionEditorVersion (int version, int topic, int @fixed)
        {
            createVisionEditorVersion (version, topic, @fixed, 0, VersionMark.Alpha);
        }

        public VisionEditorVersion (int version, int topic, int @fixed, int patch)
        {
            createVisionEditorVersion (version, topic, @fixed, patch, VersionMark.Alpha);
        }

        public VisionEditorVersion (int version, int topic, int @fixed, int patch, VersionMark mark)
        {
            createVisionEditorVersion (version, topic, @fixed, patch, mark);
        }

        void createVisionEditorVersion (int version, int topic, int @fixed, int patch, VersionMark mark)
        {
            Version = version;
            Topic = topic;
            Fixed = @fixed;
            Patch = patch;
            Mark = mark;
        }

        #endregion

        #region 重写值转字符串
        public override string ToString ()
        {
            string mark = string.Empty;
            switch (Mark) {
            case VersionMark.Alpha:
                mark = "Alpha";
                break;
            case VersionMark.Beta:
                mark = "Beta";
                break;
            case VersionMark.Trial:
                mark = "试用版";
                break;
            case VersionMark.Release:
                // Release ignores the zero-trimming below and always shows Version.Topic.Fixed,
                // then "r" and the patch, with two trailing spaces.
                return string.Format ("{0}{1}.{2}.{3} r{4}  ", visionformar, Version, Topic, Fixed, Patch);
            case VersionMark.Pro:
                mark = "pro";
                break;
            }
            if (Patch == 0) {
                if (Fixed == 0) { //两位
                    if (Topic == 0)
                        return string.Format ("{0}{1}.0 {2}", visionformar, Version, mark);
                    else
                        return string.Format ("{0}{1}.{3} {2}", visionformar, Version, mark, Topic);
                } else
                    return string.Format ("{0}{1}.{3}.{4} {2}", visionformar, Version, mark, Topic, Fixed);
            } else
                return string.Format ("{0}{1}.{3}.{4} patch {5} {2}", visionformar, Version, mark, Topic, Fixed, Patch);
        }
        #endregion

        /// <summary>
        /// 版本对应的正数
        /// </summary>
        internal int toInt ()
        {
            return (Version << 24) + (Topic << 16) + (Fixed << 8) + (Patch << 3) + (int)Mark;
        }

        #region 重写判定 重载符号
        public override bool Equals (object obj)
        {
            VisionEditorVersion ver = obj as VisionEditorVersion;
            // Anything that is not a VisionEditorVersion, including null, compares unequal.
            return ver != null && ver.toInt () == toInt ();
        }

        public override int GetHashCode ()
        {
            var hashCode = 533309813;
            hashCode = hashCode * -1521134295 + Version.GetHashCode ();
            hashCode = hashCode * -1521134295 + Topic.GetHashCode ();
            hashCode = hashCode * -1521134295 + Fixed.GetHashCode ();
            hashCode = hashCode * -1521134295 + Patch.GetHashCode ();
            hashCode = hashCode * -1521134295 + Mark.GetHashCode ();
            return hashCode;
        }

        /// <summary>
        /// Both arguments must be non-null.
        /// </summary>
        public int Compare (VisionEditorVersion x, VisionEditorVersion y)
        {
            return x.toInt ().CompareTo (y.toInt ());
        }

        public static bool operator != (VisionEditorVersion l, VisionEditorVersion r)
        {
            // Two references to the same instance, or two nulls, count as equal.
            if ((object)l == (object)r)
                return false;
            // Only one side is null at this point.
            if ((object)l == null || (object)r == null)
                return true;
            if (l.Version != r.Version)
                return true;
            if (l.Topic != r.Topic)
                return true;
            if (l.Fixed != r.Fixed)
                return true;
            if (l.Patch != r.Patch)
                return true;
            if (l.Mark != r.Mark)
                return true;
            return false;
        }

        public static bool operator == (VisionEditorVersion l, VisionEditorVersion r)
        {
            return !(l != r);
        }

        /// <summary>
        /// Calls toInt on both sides, so a null operand throws.
        /// </summary>
        public static bool operator > (VisionEditorVersion x, VisionEditorVersion y)
        {
            return x.toInt ().CompareTo (y.toInt ()) > 0;
        }


        public static bool operator < (VisionEditorVersion x, VisionEditorVersion y)
        {
            return x.toInt ().CompareTo (y.toInt ()) < 0;
        }
        #endregion

    }
}
