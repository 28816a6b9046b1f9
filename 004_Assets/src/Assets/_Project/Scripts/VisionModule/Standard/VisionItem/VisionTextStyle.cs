using UnityEngine;

namespace Vision.Module
{
    /// <summary>
    /// 文本样式
    /// </summary>
    public class VisionTextStyle
    {
        /// <summary>
        /// 文本对齐方式
        /// </summary>
        public int Alignment { get; set; }
        /// <summary>
        /// 文本样式
        /// </summary>
        public int FontStyle { get; set; }
        /// <summary>
        /// 字符间距
        /// </summary>
        public float CharSpacing { get; set; }
        /// <summary>
        /// 行间距
        /// </summary>
        public float LineSpacing { get; set; }

        /// <summary>
        /// 是否开启字体发光
        /// </summary>
        public bool HasGlow { get; set; }
        /// <summary>
        /// 发光颜色
        /// </summary>
        public Color GlowColor { get; set; }
        /// <summary>
        /// 发光大小
        /// </summary>
        public float GlowSize { get; set; }

        /// <summary>
        /// 是否开启阴影
        /// </summary>
        public bool HasShadow { get; set; }
        /// <summary>
        /// 阴影颜色
        /// </summary>
        public Color ShadowColor { get; set; }
        /// <summary>
        /// 阴影大小
        /// </summary>
        public float ColorSize { get; set; }
        /// <summary>
        /// 阴影模糊度
        /// </summary>
        public float Softness { get; set; }
        /// <summary>
        /// 阴影位移度
        /// </summary>
        public Vector2 ColorOffset { get; set; }

        /// <summary>
        /// Shadow starts on and glow starts off. Alignment and FontStyle are stored as plain ints.
        /// </summary>
        public VisionTextStyle ()
        {
            Alignment = 257;
            CharSpacing = 0.0f;
            ColorOffset = new Vector2 (1f, -1f);
            Softness = 0.8f;
            ColorSize = 0.4f;
            FontStyle = 0;
            GlowColor = Color.white; ;
            GlowSize = 0;
            HasGlow = false;
            HasShadow = true;
            LineSpacing = 0;
            ShadowColor = Color.black; ;
        }
    }
}
