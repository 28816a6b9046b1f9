/*
 * Draws a left-pointing arrow as one polygon, shifted by half the stroke width. The tip is at (0,
 * h/2), the head spans the full height, and the shaft covers the middle half of the height out to
 * x = w. In a wide box the head is h/2 long, so a 200 by 100 box puts it over x 0–50.
 */
using CalraRio.SVG;

public class SvgShape_LeftArrow : SVGShape
{
    public SvgShape_LeftArrow(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {
    }

    protected override string GetBody()
    {
        float width = GetWidth();
        float height = GetHeight();

        if (width / height > 1f)
        {
            return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{2},{1} {2},{4} {3},{4} {3},{6} {2},{6} {2},{7} {1},{5}\" {8} /></g>", new object[]
            {
                Style.Width / 2f,
                0,
                height / 2f,
                width,
                0.25f * height,
                0.5f * height,
                0.75f * height,
                height,
                Style.ToString()
            });
        }
        // Otherwise the head takes the left half of the width.
        return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{2},{1} {2},{4} {3},{4} {3},{6} {2},{6} {2},{7} {1},{5}\" {8} /></g>", new object[]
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
