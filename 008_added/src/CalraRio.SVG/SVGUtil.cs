/*
 * Renders a subset of SVG to PNG bytes with System.Drawing. SVG2Png sizes a bitmap from viewBox,
 * or from width and height. DrawChildren walks the elements recursively and keeps group
 * translations on the Graphics state stack. AddPath turns path data into a GraphicsPath, and Paint
 * fills and strokes it from the inline style. Numbers pulls every numeric token out of a string
 * and serves for coordinates, sizes and opacities alike. An unknown element is skipped together
 * with its children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace CalraRio.SVG
{
    /// <summary>
    /// 自带的SVG转PNG(AmanithSVG创建不了surface时使用)：按viewBox大小绘制图形类写出的元素(g translate、polygon、path M/L/H/V/Q/C/Z、ellipse、style)
    /// </summary>
    public static class SVGUtil
    {
        public static byte[] SVG2Png(string svgXml)
        {
            // A null XmlResolver keeps the parser from fetching external DTDs or entities.
            var xml = new XmlDocument { XmlResolver = null };
            xml.LoadXml(svgXml);
            var root = xml.DocumentElement;
            var vb = Numbers(root.GetAttribute("viewBox"));
            // Without a four-number viewBox, the canvas starts at 0,0 and uses width and height;
            // "100px" gives 100 because Numbers ignores units.
            if (vb.Count < 4) vb = new List<float> { 0, 0, Numbers(root.GetAttribute("width"))[0], Numbers(root.GetAttribute("height"))[0] };
            // Size is rounded up and is at least 1 pixel, so viewBox "0 0 10.2 5" gives an 11×5
            // bitmap; one viewBox unit is one pixel, with no scaling.
            using (var bmp = new Bitmap(Math.Max(1, (int)Math.Ceiling(vb[2])), Math.Max(1, (int)Math.Ceiling(vb[3])), PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    // Shifting by the viewBox origin puts its corner at pixel 0,0, so with "-5 -5
                    // 20 20" the point (-5,-5) lands at (0,0).
                    g.TranslateTransform(-vb[0], -vb[1]);
                    DrawChildren(g, root);
                }
                using (var ms = new MemoryStream())
                {
                    bmp.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }

        static void DrawChildren(Graphics g, XmlElement parent)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (!(node is XmlElement e)) continue;
                var path = new GraphicsPath();
                switch (e.LocalName)
                {
                    case "g":
                        // Save and Restore limit the group's translate to its children; only
                        // translate is read from transform.
                        var state = g.Save();
                        var m = Regex.Match(e.GetAttribute("transform"), @"translate\(([^)]*)\)");
                        if (m.Success)
                        {
                            var t = Numbers(m.Groups[1].Value);
                            // "translate(10)" moves along x only, since y defaults to 0.
                            g.TranslateTransform(t[0], t.Count > 1 ? t[1] : 0);
                        }
                        DrawChildren(g, e);
                        g.Restore(state);
                        continue;
                    case "polygon":
                        var n = Numbers(e.GetAttribute("points"));
                        // An odd trailing number is dropped by the division; with fewer than two
                        // points nothing is added, though Paint still runs.
                        var pts = new PointF[n.Count / 2];
                        for (int i = 0; i < pts.Length; i++) pts[i] = new PointF(n[2 * i], n[2 * i + 1]);
                        if (pts.Length > 1) path.AddPolygon(pts);
                        break;
                    case "ellipse":
                        float cx = Attr(e, "cx"), cy = Attr(e, "cy"), rx = Attr(e, "rx"), ry = Attr(e, "ry");
                        // SVG gives centre and radii, while GDI+ takes a bounding box: cx=10,
                        // cy=20, rx=5, ry=3 gives a box at (5,17) of size 10×6.
                        path.AddEllipse(cx - rx, cy - ry, 2 * rx, 2 * ry);
                        break;
                    case "path":
                        AddPath(path, e.GetAttribute("d"));
                        break;
                    default:
                        continue;
                }
                // Style is read from this element only and is not inherited from enclosing groups.
                Paint(g, path, e.GetAttribute("style"));
            }
        }

        static void AddPath(GraphicsPath path, string d)
        {
            PointF cur = PointF.Empty, start = PointF.Empty;
            char cmd = 'M';
            // Splits the path data into command letters and numbers; commas and spaces only
            // separate tokens, and "1-2" yields 1 and -2.
            var tokens = Regex.Matches(d, @"[MmLlHhVvQqCcZz]|-?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
            int k = 0;
            float Next() => float.Parse(tokens[k++].Value, CultureInfo.InvariantCulture);
            // Relative points are offset from cur, which a command updates only after reading all
            // of its points.
            PointF Point(bool rel) { var p = new PointF(Next(), Next()); return rel ? new PointF(cur.X + p.X, cur.Y + p.Y) : p; }
            while (k < tokens.Count)
            {
                // A number with no letter before it repeats the previous command.
                if (char.IsLetter(tokens[k].Value[0])) cmd = tokens[k++].Value[0];
                bool rel = char.IsLower(cmd);
                switch (char.ToUpper(cmd))
                {
                    case 'M':
                        path.StartFigure();
                        start = cur = Point(rel);
                        // Later coordinate pairs after a move are lines, and they stay relative or
                        // absolute: "m 0 0 10 10" draws a line to (10,10).
                        cmd = rel ? 'l' : 'L';
                        break;
                    case 'L':
                        var l = Point(rel); path.AddLine(cur, l); cur = l;
                        break;
                    case 'H':
                        // Absolute H adds the number to 0, which gives the number itself; relative
                        // H adds it to the current x. V works the same way on y.
                        var h = new PointF((rel ? cur.X : 0) + Next(), cur.Y); path.AddLine(cur, h); cur = h;
                        break;
                    case 'V':
                        var v = new PointF(cur.X, (rel ? cur.Y : 0) + Next()); path.AddLine(cur, v); cur = v;
                        break;
                    case 'Q':
                        // Both points are relative to the segment's start, because cur has not
                        // moved yet.
                        PointF q = Point(rel), qe = Point(rel);
                        // Turns the quadratic into a cubic with control points two thirds of the
                        // way from each end toward q. From (0,0) with q=(3,3) to (6,0), the
                        // controls are (2,2) and (4,2).
                        path.AddBezier(cur, new PointF(cur.X + 2f / 3f * (q.X - cur.X), cur.Y + 2f / 3f * (q.Y - cur.Y)),
                            new PointF(qe.X + 2f / 3f * (q.X - qe.X), qe.Y + 2f / 3f * (q.Y - qe.Y)), qe);
                        cur = qe;
                        break;
                    case 'C':
                        PointF c1 = Point(rel), c2 = Point(rel), ce = Point(rel);
                        path.AddBezier(cur, c1, c2, ce); cur = ce;
                        break;
                    case 'Z':
                        // Closing returns the current point to the figure's start, so a following
                        // relative command measures from there.
                        path.CloseFigure(); cur = start;
                        if (k < tokens.Count && !char.IsLetter(tokens[k].Value[0])) k++;//Z后多余的数值
                        break;
                }
            }
        }

        static void Paint(Graphics g, GraphicsPath path, string style)
        {
            // Parses "key:value;…" pairs; an item without a colon, or one that starts with a
            // colon, is ignored, and a later duplicate overwrites an earlier one.
            var s = new Dictionary<string, string>();
            foreach (var item in style.Split(';'))
            {
                int i = item.IndexOf(':');
                if (i > 0) s[item.Substring(0, i).Trim()] = item.Substring(i + 1).Trim();
            }
            string Get(string key, string def) => s.TryGetValue(key, out var v) ? v : def;
            // evenodd maps to Alternate; anything else is treated as nonzero (Winding).
            path.FillMode = Get("fill-rule", "nonzero") == "evenodd" ? FillMode.Alternate : FillMode.Winding;
            // Fill defaults to black; fill-opacity becomes the alpha directly.
            var fill = ToColor(Get("fill", "#000000"), Numbers(Get("fill-opacity", "1"))[0]);
            // A zero alpha, as from "none", skips filling.
            if (fill.A > 0)
                using (var brush = new SolidBrush(fill)) g.FillPath(brush, path);
            // Stroke defaults to none, so an outline is drawn only when a stroke colour is given.
            var stroke = ToColor(Get("stroke", "none"), Numbers(Get("stroke-opacity", "1"))[0]);
            // "2px" gives 2, since Numbers ignores units.
            float width = Numbers(Get("stroke-width", "1"))[0];
            if (stroke.A > 0 && width > 0)
                using (var pen = new Pen(stroke, width))
                {
                    var join = Get("stroke-linejoin", "miter");
                    pen.LineJoin = join == "round" ? LineJoin.Round : join == "bevel" ? LineJoin.Bevel : LineJoin.Miter;
                    g.DrawPath(pen, path);
                }
            // Disposes the path that DrawChildren created for this element.
            path.Dispose();
        }

        static Color ToColor(string value, float opacity)
        {
            // Named colours and rgb() also come out transparent, so they are not painted.
            if (!value.StartsWith("#")) return Color.Transparent;//none
            var hex = value.Substring(1);
            // Expands short form: "#f80" becomes "ff8800".
            if (hex.Length == 3) hex = string.Concat(hex[0], hex[0], hex[1], hex[1], hex[2], hex[2]);
            int rgb = int.Parse(hex, NumberStyles.HexNumber);
            // Opacity is clamped to 0..1, then scaled and truncated: 0.5 gives alpha 127.
            return Color.FromArgb((int)(Math.Max(0f, Math.Min(1f, opacity)) * 255), (rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255);
        }

        /// <summary>
        /// Gives the attribute's first number, or 0 when there is none.
        /// </summary>
        static float Attr(XmlElement e, string name) => Numbers(e.GetAttribute(name)).Count > 0 ? Numbers(e.GetAttribute(name))[0] : 0f;

        static List<float> Numbers(string text)
        {
            var list = new List<float>();
            // Only '-' is taken as a sign; "10,20 30" gives [10, 20, 30], and "1.5.5" gives [1.5,
            // 0.5].
            foreach (Match m in Regex.Matches(text, @"-?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?"))
                list.Add(float.Parse(m.Value, CultureInfo.InvariantCulture));
            return list;
        }
    }
}
