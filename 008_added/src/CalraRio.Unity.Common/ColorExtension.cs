/*
 * Converts between Unity colours, hex text and System.Drawing colours.
 */
using System;
using UnityEngine;

namespace CalraRio.Unity.Common
{
    /// <summary>
    /// 颜色的扩展方法：限定到 0..1、与十六进制文字（#RRGGBB）互转、System.Drawing.Color 转 Unity 的 Color
    /// </summary>
    public static class ColorExtension
    {
        public static Color Clamp(this Color c)
        {
            return new Color(Mathf.Clamp01(c.r), Mathf.Clamp01(c.g), Mathf.Clamp01(c.b), Mathf.Clamp01(c.a));
        }

        /// <summary>
        /// "#RRGGBB"（大写，不含透明度）
        /// </summary>
        public static string ToHexString(this Color c)
        {
            // Clamping first keeps every component within two hex digits: r=1, g=0, b=0.2 gives
            // "#FF0033".
            Color32 c32 = c.Clamp();
            return string.Format("#{0:X2}{1:X2}{2:X2}", c32.r, c32.g, c32.b);
        }

        /// <summary>
        /// 读 "RRGGBB" 或 "RRGGBBAA"（可带 #），不透明度缺省为 1
        /// </summary>
        public static Color HexStringToColor(this string hex)
        {
            hex = hex.TrimStart('#');
            // A pair past the end of the text reads as 255: "FF0000" gets alpha 255, and "#12"
            // gives R=0x12 with G, B and A at 255. A non-hex pair throws.
            byte Part(int i) => i + 2 <= hex.Length ? Convert.ToByte(hex.Substring(i, 2), 16) : (byte)255;
            return new Color32(Part(0), Part(2), Part(4), Part(6));
        }

        public static Color ToColor(this System.Drawing.Color c)
        {
            // Copies the bytes straight across, alpha included.
            return new Color32(c.R, c.G, c.B, c.A);
        }
    }
}
