using CalraRio.SVG;

public class SvgShape_UpArrow : SVGShape
{
    public SvgShape_UpArrow(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {
    }

    protected override string GetBody()
    {
        float width = GetWidth();
        float height = GetHeight();

        // In a tall box the head ends at y = width/2; otherwise it ends at half height. Example:
        // 40×100 puts the tip at (20,0), the head base at y 20, and the shaft over x 10–30.
        if (height / width > 1f)
        {
            return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{3},{1} {5},{6} {4},{6} {4},{7} {2},{7} {2},{6} {1},{6} \" {8} /></g>", new object[]
            {
                Style.Width / 2f,
                0,
                width / 4f,
                0.5f * width,
                0.75f * width,
                width,
                width / 2f,
                height,
                Style.ToString()
            });
        }
        return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{3},{1} {5},{6} {4},{6} {4},{7} {2},{7} {2},{6} {1},{6}\" {8} /></g>", new object[]
        {
            Style.Width / 2f,
            0,
            width / 4f,
            0.5f * width,
            0.75f * width,
            width,
            height / 2f,
            height,
            Style.ToString()
        });
    }
    }
