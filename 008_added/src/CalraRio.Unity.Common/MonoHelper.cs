/*
 * Small helpers for colour maths, 2D geometry tests, projection onto plane axes and parsing vector
 * text.
 */
using System;
using UnityEngine;

namespace CalraRio.Unity.Common
{
    /// <summary>
    /// Unity常用的计算帮助
    /// </summary>
    public static class MonoHelper
    {
        /// <summary>
        /// RGB（0~1）转HSV（H 0~360，S、V 0~1）
        /// </summary>
        public static HSV GetHSVFromRGB(RGB rgb)
        {
            float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b));
            float min = Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
            float delta = max - min;
            float h = 0;
            // A grey colour (delta 0) keeps hue 0, which also avoids dividing by zero.
            if (delta > 0)
            {
                // For (1, 0.5, 0), red is the maximum, so h = 60 × 0.5 = 30; s = 1 and v = 1.
                if (max == rgb.r)
                    h = 60 * ((rgb.g - rgb.b) / delta);
                else if (max == rgb.g)
                    h = 60 * ((rgb.b - rgb.r) / delta + 2);
                else
                    h = 60 * ((rgb.r - rgb.g) / delta + 4);
                // Red-maximum colours where blue exceeds green come out negative: (1, 0, 0.5)
                // gives -30, which becomes 330.
                if (h < 0)
                    h += 360;
            }
            // Black gives saturation 0 instead of dividing by zero.
            float s = max > 0 ? delta / max : 0;
            return new HSV(h, s, max);
        }

        /// <summary>
        /// HSV（H 0~360，S、V 0~1）转RGB（0~1）
        /// </summary>
        public static RGB GetRGBFromHSV(HSV hsv)
        {
            // Wraps any hue into 0..360: -30 becomes 330, and 720 becomes 0.
            float h = hsv.H % 360;
            if (h < 0)
                h += 360;
            float c = hsv.V * hsv.S;
            // x is the middle component. For h=30, S=1, V=1: c=1 and x = 1 − |0.5 − 1| = 0.5, so
            // sector 0 gives (1, 0.5, 0), the inverse of the example above.
            float x = c * (1 - Math.Abs(h / 60 % 2 - 1));
            float m = hsv.V - c;
            float r, g, b;
            // With h below 360 the sector is 0..5, and default covers sector 5.
            switch ((int)(h / 60))
            {
                case 0: r = c; g = x; b = 0; break;
                case 1: r = x; g = c; b = 0; break;
                case 2: r = 0; g = c; b = x; break;
                case 3: r = 0; g = x; b = c; break;
                case 4: r = x; g = 0; b = c; break;
                default: r = c; g = 0; b = x; break;
            }
            return new RGB(r + m, g + m, b + m);
        }

        /// <summary>
        /// 变换的RectTransform（不是则为null）
        /// </summary>
        public static RectTransform GetRect(this Transform transform)
        {
            return transform as RectTransform;
        }

        /// <summary>
        /// 各分量取绝对值
        /// </summary>
        public static Vector2 abs(Vector2 v)
        {
            return new Vector2(Math.Abs(v.x), Math.Abs(v.y));
        }

        /// <summary>
        /// 点（相对边的起点）是否在沿edge方向前进时的左侧（屏幕坐标，y向上）
        /// </summary>
        public static bool isLeftBy(Vector2 point, Vector2 edge)
        {
            // Sign of the 2D cross product: edge (1,0) with point (0,1) gives 1, so the point is
            // on the left; a point on the line gives false.
            return edge.x * point.y - edge.y * point.x > 0;
        }

        /// <summary>
        /// 点在由xAxis、yAxis（单位向量）张成的平面坐标系中的坐标
        /// </summary>
        public static Vector2 CoordinateTranslate(Vector3 point, Vector3 xAxis, Vector3 yAxis)
        {
            // Dot products give the coordinates; they are exact when the axes are unit length and
            // perpendicular.
            return new Vector2(Vector3.Dot(point, xAxis), Vector3.Dot(point, yAxis));
        }

        /// <summary>
        /// 取物体上的组件，没有则添加
        /// </summary>
        public static T RawComponent<T>(GameObject go) where T : Component => go.transform.RawComponent<T>();

        /// <summary>
        /// 由 Vector2.ToString() 的文本（"(x, y)"）读回向量
        /// </summary>
        public static Vector2 ParseToVector2(string text)
        {
            // Trims parentheses and spaces, then splits on commas: "(1.5, -2)" gives (1.5, -2).
            // Fewer than two parts throws.
            var parts = text.Trim('(', ')', ' ').Split(',');
            return new Vector2(float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
