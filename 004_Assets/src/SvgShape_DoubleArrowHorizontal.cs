/*
 * Draws a horizontal two-headed arrow as one polygon, shifted by half the stroke width on both
 * axes so the stroke along the top and left edges is not cut off. The shaft covers the middle half
 * of the height, from 0.25h to 0.75h, and each head is h/2 long. A 200 by 100 box therefore gives
 * heads over x 0–50 and x 150–200.
 */
using CalraRio.SVG;

public class SvgShape_DoubleArrowHorizontal : SVGShape
{
    public SvgShape_DoubleArrowHorizontal(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {
    }

    protected override string GetBody()
    {
        float width = GetWidth();
        float height = GetHeight();
        if (width / height > 1f)
        {
            return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{2},{1} {2},{5} {3},{5} {3},{1} {4},{6} {3},{8} {3},{7} {2},{7} {2},{8} {1},{6} \" {9} /></g>", new object[]
            {
                Style.Width / 2f,
                0,
                height / 2f,
                width - height / 2f,
                width,
                0.25f * height,
                0.5f * height,
                0.75f * height,
                height,
                Style.ToString()
            });
        }
        // When the box is not wider than it is tall, both head bases sit at w/2. The shaft then
        // has zero length and the two heads meet in the middle.
        return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{2},{1} {2},{5} {3},{5} {3},{1} {4},{6} {3},{8} {3},{7} {2},{7} {2},{8} {1},{6} \" {9} /></g>", new object[]
        {
            Style.Width / 2f,
            0,
            width / 2f,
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
