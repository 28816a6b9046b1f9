using UnityEngine;

namespace Vision.Module
{
    /// <summary>
    /// 魅演3D每个景区都有一个画布
    /// </summary>
    public class VisionCanvas : VisionItem
    {
        /// <summary>
        /// 大小指示实际可视化大小
        /// </summary>
        public Vector2 SizeDelta { get { return Size; } set { Size = value; } }
        /// <summary>
        /// 持续时间，标记动画播放后本区域保持的时间
        /// </summary>
        public float StayTime;

        /// <summary>
        /// 易走时间，标记动画的步进动画时长
        /// </summary>
        public float EnterTime;
        /// <summary>
        /// 画布填充指示
        /// </summary>
        public bool FillBackGround;
        /// <summary>
        /// 画布的显示颜色
        /// </summary>
        public Color BackgroundColor;
        /// <summary>
        /// 画布的填充Alpha值
        /// </summary>
        public float BackgroundAlpha;

        /// <summary>
        /// 增加一个始终展示的开关。指示本画布在编辑器支持情况下始终展示的开关。不会影响到播放器模式
        /// </summary>
        public bool AlwaysDisplay=true;
        /// <summary>
        /// Replaces the "item_" uid made by the VisionItem constructor, which runs first.
        /// </summary>
        public VisionCanvas ()
        {
            GenerateUid ("canvas_");
            StayTime = 2;
            EnterTime = 1;
            BackgroundAlpha = 0.25f;
            // 51/255 is 0.2, so the colour is (0.2, 0.5215, 1.0).
            BackgroundColor = new Color (51.0f / 255, 0.5215f, 255.0f / 255);
        }
    }
}
