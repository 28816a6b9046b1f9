using CalraRio.SVG;

public class SvgShape_RightArrow : SVGShape
{
    public SvgShape_RightArrow(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {
    }

    protected override string GetBody()
    {
        float width = GetWidth();
        float height = GetHeight();

        // In a wide box the head base is at width − height/2; otherwise it is at half width.
        // Example: 100×40 puts the base at x 80, the tip at (100,20), and the shaft over y 10–30.
        if (width / height > 1f)
        {
            return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{2},{1} {3},{5} {2},{7} {2},{6} {1},{6} {1},{4} {2},{4} \" {8} /></g>", new object[]
            {
                Style.Width / 2f,
                0,
                width - height / 2f,
                width,
                0.25f * height,
                0.5f * height,
                0.75f * height,
                height,
                Style.ToString()
            });
        }
        return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{2},{1} {3},{5} {2},{7} {2},{6} {1},{6} {1},{4} {2},{4}\" {8} /></g>", new object[]
        {
            Style.Width / 2f,
            0,
            width / 2f,
            width,
            0.25f * height,
            0.5f * height,
            0.75f * height,
            height,
            Style.ToString()
        });
    }
    }
