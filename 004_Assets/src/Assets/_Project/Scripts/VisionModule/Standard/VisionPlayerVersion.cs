/*
 * Two-part player version with a mark. It defaults to 1.0 Trial, and ToString writes the mark's
 * enum name after the number.
 */
namespace Vision.Module
{
    /// <summary>
    /// 魅演3D播放器生产的产品的版本格式
    /// </summary>
    public class VisionPlayerVersion
    {
        const string playtit = "Vision Player v";

        #region 魅演3D播放器的二级版本
        /// <summary>
        /// 首版版本号
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// 升级版版本号
        /// </summary>
        public int Topic { get; set; }
        /// <summary>
        /// 版本标记
        /// </summary>
        public VersionMark Mark { get; set; }
        #endregion

        public VisionPlayerVersion ()
        {
            Version = 1;
            Topic = 0;
            Mark = VersionMark.Trial;
        }

        public override string ToString ()
        {
            // For the defaults this gives the prefix followed by "1.0 Trial".
            return string.Format ("{0}{1}.{2} {3}", playtit, Version, Topic, Mark.ToString ());
        }
    }
}
