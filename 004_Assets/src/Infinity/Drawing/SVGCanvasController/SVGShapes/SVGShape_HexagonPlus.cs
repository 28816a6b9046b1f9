/*
 * Shape classes that each produce the SVG body for one outline. Each outline is sized to the inner
 * box from GetWidth and GetHeight and styled with Style.ToString. Most shapes wrap their geometry
 * in a group translated by half the stroke width, so a stroke centered on an edge at 0 is not cut
 * off at the top and left. string.Format places the numbers into the markup by index, so several
 * vertices can share one argument. GetBody runs inside SVGShape.ToString, which switches the
 * thread to the invariant culture first, so decimals are written with a dot.
 */
using UnityEngine;

/// <summary>
/// 【六边形】svg图形类
/// </summary>
public class SvgShape_Hexagon : SVGShape
{
    public SvgShape_Hexagon(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float _width = GetWidth();
        float _height = GetHeight();

        // The local x and y hide the inherited x and y properties. Here x is 0 and serves both as
        // the top edge and as the leftmost vertex.
        float x = 0f;
        // With a 100x100 viewBox and a stroke width of 10, GetWidth and GetHeight return 88. The
        // vertex x values are then 0, 26.4, 61.6 and 88, and the y values are 0, 44 and 88.
        float a = 0.3f * _width;
        float b = 0.7f * _width;
        float c = _width;
        float y = 0.5f * _height;
        float _y = _height;

        // Vertices run clockwise from the top-left: (a,0), (b,0), (c,y), (b,_y), (a,_y), (0,y).
        // This gives flat top and bottom edges and a point at the middle of each side.
        return string.Format("<g transform=\"translate({0} {0})\">" +
            "<polygon points=" +
            "\"{2},{1} {3},{1} {4},{5} {3},{6} {2},{6} {1},{5}\" {7} />" +
            "</g>",
                Style.Width / 2,
                x,

                a,
                b,
                c,
                y,
                _y,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【平行四边形】svg图形类
/// </summary>

public class SvgShape_Parallelogram : SVGShape
{
    public SvgShape_Parallelogram(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        // i is a third of the width. The top edge runs from i to w and the bottom edge from 0 to w
        // - i, so both edges are two thirds of the width and the shape leans right. For w = 90 the
        // top spans 30..90 and the bottom 0..60.
        float i = w / 3f;
        return string.Format("<g transform=\"translate({0} {0})\">" +
            "<path d = " +
                "\"M {2} {1} L {4} {1} L {3} {5} L {1} {5} Z\" {6} />" +
            "</g>",
                Style.Width / 2,
                0,

                i,
                w - i,
                w,
                h,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【正五边形】svg图形类
/// </summary>
public class SvgShape_RegularPentagon : SVGShape
{
    public SvgShape_RegularPentagon(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();

        // Vertices in drawing order are (x3,0) at the top center, then (x1,y2), (x2,y1), (x4,y1)
        // and (0,y2). Every coordinate is a fixed fraction of w or h, so the outline stretches
        // with the box.
        float y1 = h;
        float y2 = 0.40561f * h;

        float x1 = w;
        float x2 = 0.8176f * w;

        float x3 = w / 2;
        float x4 = 0.1824f * w;

        // This local height is 0 and hides the height property inside this method. It is used as
        // the top y of the apex and as the x of the left vertex.
        float height = 0;

        return string.Format("<g transform=\"translate({0} {0})\">" +
            "<polygon points =" +
                "\"{3},{1} {5},{6} {4},{7} {2},{7} {1},{6} \" {8} />" +
            "</g>",
                Style.Width / 2,
                height,

                x4,
                x3,
                x2,
                x1,
                y2,
                y1,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【梯形】svg图形类
/// </summary>
public class SvgShape_Trapezoid : SVGShape
{
    public SvgShape_Trapezoid(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        // The top edge runs from i to w - i and the bottom edge spans the full width. For w = 90,
        // the top spans 30..60 and the bottom 0..90.
        float i = w / 3f;
        return string.Format("<g transform=\"translate({0} {0})\">" +
       "<path d = " +
           "\"M {2} {1} L {3} {1} L {4} {5} L {1} {5} Z\" {6} />" +
       "</g>",
                Style.Width / 2,
                0,

                i,
                w - i,
                w,
                h,
                Style.ToString()
                );
    }
}
/// <summary>
/// 【三角形】svg图形类
/// </summary>
public class SvgShape_Triangle : SVGShape
{
    public SvgShape_Triangle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        // This shape has no translated group. Instead, the apex sits at (w/2, stroke) and the base
        // corners are pulled in by the stroke width. A 100x100 viewBox with a stroke of 10 gives
        // (44,10), (78,78) and (10,78).
        return string.Format(
            "<path d = \"M {0} {1} L {2} {3} L {4} {5}  Z \" {6} />"
                , GetWidth() / 2, Style.Width,
                GetWidth() - Style.Width, GetHeight() - Style.Width,
                Style.Width, GetHeight() - Style.Width,
            Style.ToString()
            );
    }
}
/// <summary>
/// 【直角三角形】svg图形类
/// </summary>
public class SvgShape_TriangleRight : SVGShape
{
    public SvgShape_TriangleRight(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override float GetHeight()
    {
        // The stroke width is taken off a second time on top of the base margin, so a viewBox of
        // 100 with a stroke of 10 gives 78.
        return base.GetHeight() - Style.Width;
    }

    protected override float GetWidth()
    {
        return base.GetWidth() - Style.Width;
    }
    /// <summary>
    /// The right angle is at the bottom-left. The vertices are (0,0), (w,h) and (0,h), and the
    /// group is offset by the stroke width divided by 1.5 rather than by half the stroke width.
    /// </summary>
    protected override string GetBody()
    {
        // L是一个线性指令，其为命令为<x> <y>，其中<x>表示绘图位置的水平轴坐标，<y>表示绘图位置的垂直轴坐标
        return string.Format(
            "<g transform=\"translate({4} {4})\">" +
                "<path d = \"M {0} {0} L {1} {2} L {0} {2}  Z \" {3} />" +
                "</g>",
                0,
                GetWidth(),
                GetHeight(),
                Style.ToString(),
                Style.Width / 1.5f
            );
    }
}
/// <summary>
/// 【二阶贝塞尔曲线】svg图形类
/// </summary>
[System.Obsolete("曲线用Unity的LineRender去渲染或者走GL线路，绘制图+贴图太占用资源了")]
public class SvgShape_QuadraticBezierCurve : SVGShape
{
    public Vector2 Control;
    public SvgShape_QuadraticBezierCurve(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {
        Control = new Vector2(width / 2, height / 2);
    }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        return string.Format("");
    }
}
/// <summary>
/// 【自定义流程图】svg图形类
///  x   0~a~b~c
///    ____________
///   |     |      |
///   |     |      |
///   |     |      |
///   |     |      |
///   |_____|______|
///
///
/// </summary>
public class SvgShape_CustomProcess : SVGShape
{
    public SvgShape_CustomProcess(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {

    }

    protected override string GetBody()
    {
        // L是一个线性指令，其为命令为<x> <y>，其中<x>表示绘图位置的水平轴坐标，<y>表示绘图位置的垂直轴坐标
        float w = GetWidth();
        float h = GetHeight();

        // rate places the two vertical dividers at one sixth and five sixths of the width. For w =
        // 88 they fall at about 14.67 and 73.33.
        float rate = 1f / 6f;
        //背景
        string style = Style.ToString();
        // The rectangle comes first and the dividers follow, all with the same style string, so
        // the dividers are drawn on top of the rectangle fill.
        string backGround = string.Format("<path d=\"M {0} {0} L {1} {0} L {1} {2} L {0} {2} Z \" {3} />"
            , 0, w, h, style
            );

        //边框
        string line1 = string.Format("<path d=\"M {0} 0 L {0} {1} \" {2} />", w * rate, h, style);
        string line2 = string.Format("<path d=\"M {0} 0 L {0} {1} \" {2} />", w * (1 - rate), h, style);


        return string.Format(
              "<g transform=\"translate({0} {0})\">\n" +
              "{1}\n{2}\n{3}\n" +
              "</g>"
                , Style.Width / 2,
                backGround,
                line1, line2
            );
    }
}
/// <summary>
/// 【数据图】svg图形类
/// </summary>
public class SvgShape_Data : SVGShape
{
    public SvgShape_Data(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        // The geometry matches SvgShape_Parallelogram: the top runs from i to w and the bottom
        // from 0 to w - i.
        float i = w / 3f;
        return string.Format("<g transform=\"translate({0} {0})\">" +
       "<path d = " +
           "\"M {2} {1} L {4} {1} L {3} {5} L {1} {5} Z\" {6} />" +
       "</g>",
                Style.Width / 2,
                0,

                i,
                w - i,
                w,
                h,
                Style.ToString()
                );
    }
}

/// <summary>
/// 【判定框】svg图形类
/// </summary>
public class SvgShape_Decide : SVGShape
{
    public SvgShape_Decide(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        // The geometry matches SvgShape_Diamond, with the vertices at the edge midpoints of the
        // inner box.
        return string.Format("<g transform=\"translate({0} {0})\">" +
        "<polygon points=" +
        "\"{2},{1} {4},{3} {2},{5} {1},{3} \" {6} />" +
        "</g>",
                Style.Width / 2,//静态位置偏移
                0,//x

                w / 2,
                h / 2,
                w,
                h,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【文档流程图】svg图形类
/// </summary>
public class SvgShape_Document : SVGShape
{
    public SvgShape_Document(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();

        string Path_Origin = "M 587.778796211427 380.4674610449129 Q 352.6672777268562 390.2230369691415 293.8893981057135 439.00091659028413 Q 235.1115184845708 487.7787962114268 146.94469905285675 487.7787962114268 Q 0 487.7787962114268 0 439.00091659028413 L 0 0 L 587.778796211427 0 Z";

        // The letters are pulled out first, the points are scaled second, and Merge then pairs
        // each letter with its points. One M, three Qs and three Ls need ten points, which matches
        // the twenty numbers in the string, and Z needs none. With an inner width of 300, every x
        // is halved.
        string Path_Tags = SvgShape.GetPATH_Tags(Path_Origin);
        Vector2[] Path_CompressedPoints = SvgShape.GetCompressedPoints(new Vector2(600, 500), new Vector2(w, h), Path_Origin);
        Path_Origin = SvgShape.Merge(Path_Tags, Path_CompressedPoints);

        // The offset here is the full stroke width, not half of it.
        return string.Format("<g transform=\"translate({0} {0})\">" +
        "<path d=\"{1} \" {2} />" +
        "</g>",
                Style.Width/*静态位置偏移*/,
                Path_Origin,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【内部存储】svg图形类
///  x   0~a~b~c
///    ____________
///   |     |      |
///   |     |      |
///   |_____|______|
///   |     |      |
///   |_____|______|
/// 
/// </summary>
public class SvgShape_InternalStorage : SVGShape
{
    public SvgShape_InternalStorage(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }

    protected override string GetBody()
    {
        // L是一个线性指令，其为命令为<x> <y>，其中<x>表示绘图位置的水平轴坐标，<y>表示绘图位置的垂直轴坐标
        float w = GetWidth();
        float h = GetHeight();

        float rate = 1f / 6f;
        //背景
        string style = Style.ToString();
        string backGround = string.Format("<path d=\"M {0} {0} L {1} {0} L {1} {2} L {0} {2} Z \" {3} />"
            , 0, w, h, style
            );

        //边框
        string line1 = string.Format("<path d=\"M {0} 0 L {0} {1} \" {2} />", w * rate, h, style);
        // line1 is a vertical divider at one sixth of the width. line2 is a horizontal divider at
        // one sixth of the height. Together they mark off a top band and a left column.
        string line2 = string.Format("<path d=\"M 0 {1} L {0} {1} \" {2} />", w, h * rate, style);


        return string.Format(
              "<g transform=\"translate({0} {0})\">\n" +
              "{1}\n{2}\n{3}\n" +
              "</g>"
                , Style.Width / 2,
                backGround,
                line1, line2
            );
    }
}
/// <summary>
/// 【可选进程流程图】svg图形类
/// </summary>
public class SvgShape_OptionalProcess : SVGShape
{
    public SvgShape_OptionalProcess(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();

        // Each straight edge stops 10% short of a corner, and a Q curve with the corner as its
        // control point turns it. For w = 88 the top edge runs from 8.8 to 79.2.
        return string.Format("<g transform=\"translate({0} {0})\">" +
       "<path d = " +
           "\"M {1} {2} " +
            "L {3} {4} " +
            "Q {5} {6} {7} {8} " +

            "L {9} {10} " +
            "Q {11} {12} {13} {14} " +

            "L {15} {16} " +
            "Q {17} {18} {19} {20} " +

            "L {21} {22} " +
            "Q {23} {24} {25} {26}" +
            " Z\"" +
            " {27} />" +
       "</g>",
                Style.Width / 2,

                w / 10f, 0,

                w * 0.9f, 0,
                w, 0, w, h * 0.1f,

                w, 0.9f * h,
                w, h, w * 0.9f, h,

                w * 0.1f, h,
                0, h, 0, 0.9f * h,

                0, 0.1f * h,
                0, 0, w * 0.1f, 0,

                Style.ToString()
                );
    }
}

/// <summary>
/// 【流程图】svg图形类
/// </summary>
public class SvgShape_Process : SVGShape
{
    public SvgShape_Process(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        // Draws a plain rectangle from (0,0) to (w,h) as a polygon, using the inner size without
        // any further stroke subtraction.
        return string.Format("<g transform=\"translate({0} {0})\">" +
        "<polygon points=" +
        "\"{1},{1} {2},{1} {2},{3} {1},{3}\" {4} />" +
        "</g>",
                Style.Width / 2,//静态位置偏移
                0,//x

                w,
                h,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【平滑矩形】svg图形类
///  x   0~a~b~c
///    _____ _____
///   /     |     \
///  |      |      |
///  |      |      |
///  |      |      |
///  |_____/_\_____|
///    a        c
/// 
/// </summary>
public class SvgShape_ClipSmothRectangle : SVGShape
{
    public SvgShape_ClipSmothRectangle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        // L是一个线性指令，其为命令为<x> <y>，其中<x>表示绘图位置的水平轴坐标，<y>表示绘图位置的垂直轴坐标
        float w = GetWidth();
        float h = GetHeight();
        // fixX is a sixth of the height and is used on both axes. The top-left corner is rounded
        // with a Q curve whose control point is the origin. The top-right corner is cut diagonally
        // from (w - fixX, 0) to (w, fixX). The bottom corners stay square.
        float fixX = h / 6;
        return string.Format(
              "<g transform=\"translate({0} {0})\">" +
              "<path d = \"M {2} {1} L {3} {1} L {4} {5} L {4} {6} L {1} {6} L {1} {5} Q {1} {1} {2} {1} Z\" {7} />" +
              "</g>"
                , Style.Width / 2, 0,

                fixX,
                w - fixX,
                w, fixX,
                h,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【直角矩形】svg图形类
/// 
/// </summary>
public class SvgShape_CornerRectangle : SVGShape
{
    public SvgShape_CornerRectangle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        // L是一个线性指令，其为命令为<x> <y>，其中<x>表示绘图位置的水平轴坐标，<y>表示绘图位置的垂直轴坐标
        float w = GetWidth();
        float h = GetHeight();
        // Only the top-right corner is cut, from (w - fixX, 0) to (w, fixX), and the path starts
        // at (0,0). With h = 88, fixX is about 14.67 on both axes.
        float fixX = h / 6;
        return string.Format(
              "<g transform=\"translate({0} {0})\">" +
              "<path d = \"M {1} {1} L {2} {3} L {4} {5} L {6} {7} L {8} {9} Z\" {10} />" +
              "</g>"
                , Style.Width / 2, 0,
                w - fixX, 0,
                w, fixX,
                w, h,
                0, h,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【双顶角矩形】svg图形类
/// 
/// </summary>
public class SvgShape_DoubleCornerRectangle : SVGShape
{
    public SvgShape_DoubleCornerRectangle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        // L是一个线性指令，其为命令为<x> <y>，其中<x>表示绘图位置的水平轴坐标，<y>表示绘图位置的垂直轴坐标
        float w = GetWidth();
        float h = GetHeight();
        // The path cuts two opposite corners. The top-right runs from (w - fixX, 0) to (w, fixX),
        // and the bottom-left runs from (fixX, h) to (0, h - fixX).
        float fixX = h / 6;
        return string.Format(
              "<g transform=\"translate({0} {0})\">" +
              "<path d = \"M {1} {5} L {3} {5} L {4} {6} L {4} {8} L {2} {8} L {1} {7} Z\" {9} />" +
              "</g>"
                , Style.Width / 2, 0,
                fixX,
                w - fixX,
                w,
                0, fixX,
                h - fixX, h,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【双侧平滑矩形】svg图形类
/// 
/// </summary>
public class SvgShape_DoubleSmothRectangle : SVGShape
{
    public SvgShape_DoubleSmothRectangle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        // L是一个线性指令，其为命令为<x> <y>，其中<x>表示绘图位置的水平轴坐标，<y>表示绘图位置的垂直轴坐标
        float w = GetWidth();
        float h = GetHeight();
        // The top-right and bottom-left corners are rounded with Q curves whose control points are
        // the box corners (w,0) and (0,h). The other two corners stay square.
        float fixX = h / 6;
        return string.Format(
              "<g transform=\"translate({0} {0})\">" +
              "<path d = \"M {1} {1} L {3} {1} Q {4} {1} {4} {2} L {4} {6} L {2} {6} Q {1} {6} {1} {5} Z\" {7} />" +
              "</g>"
                , Style.Width / 2, 0,
                fixX,
                w - fixX,
                w,
                h - fixX, h,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【四边平滑矩形】svg图形类
/// 
/// </summary>
public class SvgShape_QuadSmothRectangle : SVGShape
{
    public SvgShape_QuadSmothRectangle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        // Only the top-right corner is rounded, using a Q curve from (w - fixX, 0) to (w, fixX)
        // with (w,0) as the control point. The other corners are square.
        float fixX = h / 6;
        return string.Format(
              "<g transform=\"translate({0} {0})\">" +
              "<path d = \"M {1} {1} L {2} {1} Q {3} {1} {3} {4} L {3} {5} L {1} {5} Z\" {6} />" +
              "</g>"
                , Style.Width / 2, 0,

                w - fixX,
                w,
                fixX,
                h,
                Style.ToString()
            );
    }
}
/// <summary>
/// 【矩形】svg图形类
/// </summary>
public class SvgShape_Rectangle : SVGShape
{
    public SvgShape_Rectangle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        // The stroke width is subtracted again from the inner size, so a 100x100 viewBox with a
        // stroke of 10 draws a 78x78 square.
        return string.Format(
             "<g transform=\"translate({0} {0})\">" +
             "<path d = " +
                 "\"M {1} {1} L {2} {3} L {4} {5} L {6} {7} Z\" {8} />" +
            "</g>"
                , Style.Width / 2, 0,
                GetWidth() - Style.Width, 0,
                GetWidth() - Style.Width, GetHeight() - Style.Width,
                0, GetHeight() - Style.Width,
                Style.ToString()
            );
    }
}
