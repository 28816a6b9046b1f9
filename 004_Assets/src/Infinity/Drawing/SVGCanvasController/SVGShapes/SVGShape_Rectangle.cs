/*
 * More SVGShape subclasses: a rounded rectangle, two burst outlines rescaled from fixed path data,
 * and three stars. The burst shapes scale their path points from a 600x500 space to the inner box
 * and rewrite them as straight lines with GetPurePath. SvgShape_QuadrangleStar is the only shape
 * here with a setting, control1, which passes through GetConfig and SetConfig and is clamped each
 * time the body is built.
 */
using UnityEngine;

/// <summary>
/// 【平滑矩形】svg图形类
/// </summary>
public class SvgShape_SmothRectangle : SVGShape
{
    public SvgShape_SmothRectangle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        // This uses the viewBox minus one stroke width, without the 2-unit margin that GetWidth
        // applies. A box of 100 with a stroke of 10 gives 90, and the corners round over the outer
        // 10% of each side.
        float w = viewBox.width - Style.Width;
        float h = viewBox.height - Style.Width;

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

                0.1f * w, h,
                0, h, 0, 0.9f * h,

                0, 0.1f * h,
                0, 0, 0.1f * w, 0,

                Style.ToString()
                );
    }
}
/// <summary>
/// 【爆炸】svg图形类
/// </summary>
public class SvgShape_Explode : SVGShape
{
    public SvgShape_Explode(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();

        string pm = "M 0 192 L 116 168 L 29 48 L 203 144 L 232 48 L 290 134.4 L 377 0 L 371.2 115.19999999999999 L 452.40000000000003 105.6 L 417.59999999999997 168 L 551 187.20000000000002 L 435 240 L 580 288 L 423.4 278.4 L 452.40000000000003 384 L 359.6 297.6 L 348 422.4 L 290 307.2 L 232 480 L 203 316.8 L 145 384 L 168.2 292.8 L 0 297.6 L 116 264 Z";
        // GetPurePath keeps only the numbers, so every vertex is joined by a straight L line and
        // the path is closed with Z. The letters in the string itself are not reused.
        string pu = SvgShape.GetPurePath(SvgShape.GetCompressedPoints(new Vector2(600, 500), new Vector2(w, h), pm));

        return string.Format(
            "<g transform=\"translate({0} {0})\">" +
            "<path d=\"{1}\" {2}/>" +
                  "</g>"
                  , Style.Width / 2,//静态位置偏移
                  pu,
            Style.ToString()
        );
    }
}
/// <summary>
/// 【爆炸2】svg图形类
/// </summary>
public class SvgShape_Explode2 : SVGShape
{
    public SvgShape_Explode2(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();

        string pm2 = "M 406 0 L 394.40000000000003 144 L 493 72 L 440.8 153.6 L 580 158.4 L 452.40000000000003 216 L 498.8 249.60000000000002 L 440.8 268.8 L 504.6 336 L 394.40000000000003 312 L 406 384 L 330.59999999999997 340.79999999999995 L 307.40000000000003 422.4 L 261 379.20000000000005 L 232 432 L 203 388.8 L 133.4 480 L 127.6 391.2 L 40.6 381.6 L 104.39999999999999 316.8 L 0 273.59999999999997 L 116 252 L 40.6 177.6 L 139.2 182.4 L 116 62.400000000000006 L 232 153.6 L 261 38.4 L 301.6 86.39999999999999 Z";
        // Uses the same steps as SvgShape_Explode with a different outline. An inner box of
        // 300x250 halves every coordinate in pm2.
        string pu2 = SvgShape.GetPurePath(SvgShape.GetCompressedPoints(new Vector2(600, 500), new Vector2(w, h), pm2));

        return string.Format(
        "<g transform=\"translate({0} {0})\">" +
        "<path d=\"{1}\" {2}/>" +
              "</g>"
                     , Style.Width / 2,//静态位置偏移
                      pu2,
            Style.ToString()
                 );
    }
}
/// <summary>
/// 【六角星】svg图形类
/// </summary>
public class SvgShape_HexagonStar : SVGShape
{
    public SvgShape_HexagonStar(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        // Twelve vertices alternate between six tips and six inner corners. The tips are (w/2,0),
        // (w,h/4), (w,3h/4), (w/2,h), (0,3h/4) and (0,h/4). The inner corners sit at thirds of the
        // width on the quarter lines and at w/6 and 5w/6 on the middle line.
        return string.Format("<g transform=\"translate({0} {0})\">" +
            "<polygon points=" +
            "\"{1},{8} {3},{8} {4},{1} {5},{8} {7},{8} {6},{9} {7},{10} {5},{10} {4},{11} {3},{10} {1},{10} {2},{9} \" {12} />" +
            "</g>",
                Style.Width / 2,//静态位置偏移
                0,//x

                w / 6,
                w / 3,
                w / 2,
                w - w / 3,
                w - w / 6,
                w,

                h / 4,
                h / 2,
                h - h / 4,
                h,

                Style.ToString()
            );
    }
}
/// <summary>
/// 【五角星】svg图形类
/// </summary>
public class SvgShape_PentagramStar : SVGShape
{
    public SvgShape_PentagramStar(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();

        // Ten vertices alternate between outer tips (A, C, E, G, I) and inner corners (B, D, F, H,
        // J), running clockwise on screen from the top center. Each coordinate is a fixed fraction
        // of w or h, so the star stretches with the box.
        Vector2 A = new Vector2(w / 2, 0);
        Vector2 B = new Vector2(0.64695f * w, 0.340125f * h);
        Vector2 C = new Vector2(w, 0.381967f * h);
        Vector2 D = new Vector2(0.737764f * w, 0.634016340f * h);
        Vector2 E = new Vector2(0.809f * w, h);
        Vector2 F = new Vector2(w / 2, 0.812352f * h);
        Vector2 G = new Vector2(0.191f * w, h);
        Vector2 H = new Vector2(0.262236f * w, 0.634016340f * h);
        Vector2 I = new Vector2(0, 0.381967f * h);
        Vector2 J = new Vector2(0.35305f * w, 0.340125f * h);

        string val =
            string.Format("M {0} {1}" +
            " L {2} {3} L {4} {5} L {6} {7} L {8} {9} " +
            "L {10} {11} L {12} {13} L {14} {15} L {16} {17} L {18} {19} Z",
            A.x, A.y,
            B.x, B.y, C.x, C.y, D.x, D.y, E.x, E.y,
            F.x, F.y, G.x, G.y, H.x, H.y, I.x, I.y, J.x, J.y
            );

        return string.Format("<g transform=\"translate({0} {0})\"> <path d=\"{1}\" {2} /></g>", Style.Width / 2, val, Style.ToString());
    }
}
/// <summary>
/// 【四角星】svg图形类
/// </summary>
public class SvgShape_QuadrangleStar : SVGShape
{
    /// <summary>
    /// Inset fraction for the four inner corners. GetBody clamps it to the range 0.1467..0.5 and
    /// writes the clamped value back.
    /// </summary>
    public float control1 = 0.4f;
    public SvgShape_QuadrangleStar(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    public override string GetConfig()
    {
        return control1.ToString();
    }

    public override void SetConfig(string config)
    {
        // Parsing uses the current culture. When parsing fails, control1 keeps its old value and
        // only a warning is logged.
        if (float.TryParse(config, out float rate))
        {
            control1 = rate;
        }
        else
        {
            Debug.LogWarning("Unable to parse value.");
        }
    }

    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();

        //横向计算
        float minLimit0 = 0.1467f;
        float maxLimit1 = 0.50f;

        // Clamping here also changes the stored field, so GetConfig afterwards returns the clamped
        // value. With 0.4 and w = 88, the inner corners sit at x = 35.2 and 52.8.
        control1 = Mathf.Clamp(control1, minLimit0, maxLimit1);

        float left = 0;

        float lx = w * control1;
        float mx = w / 2;
        float rx = w * (1 - control1);
        float right = w;

        //纵向计算
        float uy = h * control1;
        float my = h / 2;
        float dy = h * (1 - control1);
        float down = h;


        System.Func<float, float, Vector2> abs = (float x, float y) =>
        {
            return new Vector2(x, y);
        };


        // Eight points alternate between inner corners and tips, running clockwise from the
        // upper-left inner corner. They are written as "x,y " pairs for the polygon points
        // attribute.
        string val = SvgShape.GetPurePointsInfo(new Vector2[]{
                abs(lx,uy),
                abs(mx,left),
                abs(rx,uy),

                abs(right,my),
                //3

                abs(rx,dy),
                abs(mx,down),
                abs(lx,dy),


                abs(left,my),
                //7
        });

        return string.Format("<g transform=\"translate({0} {0})\"><polygon points=\"{1}\" {2} /></g>", Style.Width / 2, val, Style.ToString());
    }
}
