/*
 * String helpers for building SVG markup: a color as hex, the numbers of a path parsed into scaled
 * point pairs, the command letters of a path, and points written back as path or polygon text. A
 * shape with fixed path data calls GetPATH_Tags and GetCompressedPoints on the same string and
 * then Merge, which walks the letters and uses up the scaled points in order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;

public static class SvgShape
{
    private const float Sqr_3 = 1.7320508f;


    internal static string GetRGBA(this Color c)
    {
        // A fully transparent color gives "None" instead of a hex value, and any other alpha is
        // dropped.
        if (c.a == 0)
            return "None";
        return GetRGB(c);
    }

    internal static string GetRGB(this Color c)
    {
        //颜色如果小于16,那么有问题
        return string.Format($"#{getc(c.r)}{getc(c.g)}{getc(c.b)}");

    }
    private static string getc(float c)
    {
        // Each channel becomes two hex digits. For example, 0.05 gives 12, which is written as 0C
        // because values under 16 get a leading zero.
        int _c = (int)(c * 255);
        return _c < 16 ? ("0" + _c.ToString("X")) : _c.ToString("X");
    }


    /// <summary>
    /// 获取压缩坐标
    /// </summary>
    /// <param name="origin">原坐标</param>
    /// <param name="size">画布size</param>
    /// <param name="pathString">原字符串</param>
    /// <returns></returns>
    public static Vector2[] GetCompressedPoints(Vector2 origin, Vector2 size, string pathString)
    {
        List<float> datas = new List<float>();
        foreach (string item in pathString.Split(' '))
        {
            if (float.TryParse(item, out float a))
            {
                datas.Add(a);
            }
        }
        List<Vector2> points = new List<Vector2>();
        // Tokens that fail to parse, such as command letters, were already skipped. Only even
        // indices start a pair, so the numbers 1 2 3 4 5 become (1,2) and (3,4), and the unpaired
        // 5 is dropped.
        for (int i = 0; i + 1 < datas.Count; i++)
        {
            if (i % 2 == 0)
            {
                points.Add(new Vector2(datas[i], datas[i + 1]));
            }
        }

        // origin is the size the path was written for. An origin of 600x500 with a size of 300x250
        // gives a ratio of (0.5,0.5), which halves every point.
        Vector2 sizeratio = size / origin;

        for (int i = 0; i < points.Count; i++)
        {
            points[i] *= sizeratio;
        }

        return points.ToArray();
    }

    /// <summary>
    /// 获取标记
    /// </summary>
    /// <param name="str">路径原字符串</param>
    /// <returns></returns>
    public static string GetPATH_Tags(string str)
    {
        return Regex.Replace(str, "[^MmLlHhVvCcSsQqTtAaZz]", string.Empty);

    }
    public static string GetPurePath(params Vector2[] points)
    {
        StringBuilder sb = new StringBuilder();
        // The output reads "M x0 y0 L x1 y1 ... Z". With no points, only "M  Z " remains.
        sb.Append("M ");
        for (int i = 0; i < points.Length; i++)
        {
            sb.Append(points[i].x);
            sb.Append(' ');
            sb.Append(points[i].y);
            if (i + 1 < points.Length)
            {
                sb.Append(" L ");
            }
        }

        sb.Append(" Z ");
        return sb.ToString();
    }
    public static string GetPurePointsInfo(params Vector2[] points)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < points.Length; i++)
        {
            sb.AppendFormat("{0},{1} ", points[i].x, points[i].y);
        }
        return sb.ToString();
    }
    /// <summary>
    /// 合并
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="points"></param>
    /// <returns></returns>
    internal static string Merge(string cmd, Vector2[] points)
    {
        StringBuilder sb = new StringBuilder();
        int count = 0;
        for (int i = 0; i < cmd.Length; i++)
        {
            char inner = cmd[i];

            sb.Append(inner);
            sb.Append(' ');
            switch (inner)
            {
                case 'Z':
                case 'z':
                    // Z closes the path and takes no coordinates, so it uses up no point.
                    continue;
                case 'Q':
                    // Q needs a control point and an end point, so it uses up two points. Every
                    // other letter uses up one.
                    sb.AppendFormat("{0} {1} {2} {3} ", points[count].x, points[count].y, points[count + 1].x, points[count + 1].y);
                    count++;
                    count++;
                    break;
                default:
                    sb.AppendFormat("{0} {1} ", points[count].x, points[count].y);
                    count++;
                    break;
            }
        }

        return sb.ToString();
    }
}
