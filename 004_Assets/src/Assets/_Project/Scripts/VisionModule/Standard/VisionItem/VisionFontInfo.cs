/*
 * Font name, size and color for a text item, resolved to a font object through FontManager.
 */
using UnityEngine;

namespace Vision.Module
{
    /// <summary>
    /// 字体
    /// </summary>
    public class VisionFontInfo
    {
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public Color FontColor { get; set; }
        public VisionFontInfo ()
        {
            FontName = "SourceHanSansCN";
            FontSize = 0.065f;
            FontColor = Color.white;
        }
        /// <summary>
        /// Copies only the name. Size and color get the same defaults as the parameterless
        /// constructor.
        /// </summary>
        public VisionFontInfo (VisionFont font)
        {
            FontName = font.FontName;
            FontSize = 0.065f;
            FontColor = Color.white;
        }

        public VisionFont GetFont ()
        {
            return FontManager.GetVisionFont (FontName, false);
        }
    }
}
