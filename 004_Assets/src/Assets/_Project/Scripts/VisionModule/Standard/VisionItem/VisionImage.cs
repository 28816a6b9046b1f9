using UnityEngine;

namespace Vision.Module
{
    /// <summary>
    /// 一个图片对象
    /// </summary>
    public class VisionImage:VisionItem
    {
        /// <summary>
        /// 该图片对象绑定的资源CRC值
        /// </summary>
        public string ImageCRC { get; set; }
        /// <summary>
        /// 图片的着色颜色
        /// </summary>
        public Color ImageColor { get; set; }
        /// <summary>
        /// 图像大小指示
        /// </summary>
        public Vector2 SizeDelta { get { return Size; } set { Size=value; } }
        /// <summary>
        /// 水平翻转
        /// </summary>
        public bool HorizonFlip { get; set; }
        /// <summary>
        /// 垂直翻转
        /// </summary>
        public bool VerticalFlip { get; set; }
        /// <summary>
        /// Replaces the "item_" uid from the base constructor with an "image_" one.
        /// </summary>
        public VisionImage ()
        {
            GenerateUid ("image_");
            ImageColor = Color.white;
            VerticalFlip = HorizonFlip = false;
        }
    }
}
