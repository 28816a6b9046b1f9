/*
 * Groups one scene's top-level images, texts, shapes and videos with its canvas and observation
 * point. The group's index is kept on the canvas rather than stored here.
 */
using System.Collections.Generic;

namespace Vision.Module
{
    /// <summary>
    /// 魅演3D数据分组
    /// </summary>
    public class VisionGroup
    {
        /// <summary>
        /// 分组在魅演3D工程中的序号，代表该组在工程中的景别编号
        /// </summary>
        public int Index {
            // Gives -1 when there is no canvas.
            get {
                if (Canvas != null)
                    return Canvas.GroupIndex;
                else
                    return -1;
            }
            // Has no effect when there is no canvas.
            set {
                if (Canvas != null) {
                    Canvas.GroupIndex = value;
                }
            }
        }

        /// <summary>
        /// 分组的画布
        /// </summary>
        public VisionCanvas Canvas { get; set; }
        /// <summary>
        /// 分组内的顶层图片资源集合
        /// </summary>
        public List<VisionImage> Images { get; set; }
        /// <summary>
        /// 分组内的顶层文本资源集合
        /// </summary>
        public List<VisionText> Texts { get; set; }
        /// <summary>
        /// 分组内的顶层图形集合
        /// </summary>
        public List<VisionShape> Shapes { get; set; }
        /// <summary>
        /// 分组内的顶层视频资源集合
        /// </summary>
        public List<VisionVideo> Videos { get; set; }
        /// <summary>
        /// 分组内的视角点
        /// </summary>
        public VirtualTransform ObservationPoint { get; set; }

        /// <summary>
        /// The four lists start empty. Canvas and ObservationPoint start null.
        /// </summary>
        public VisionGroup ()
        {
            Images = new List<VisionImage> ();
            Texts = new List<VisionText> ();
            Shapes = new List<VisionShape> ();
            Videos = new List<VisionVideo> ();
        }

        /// <summary>
        /// The hash follows Canvas.GroupIndex. Changing the canvas or its index while the group
        /// sits in a hash-based collection makes it unfindable.
        /// </summary>
        public override int GetHashCode ()
        {
            return Index.GetHashCode ();
        }
    }
}
