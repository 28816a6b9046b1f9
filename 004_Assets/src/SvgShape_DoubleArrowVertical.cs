/*
 * Draws a vertical two-headed arrow as one polygon, shifted by half the stroke width on both axes.
 * The shaft covers the middle half of the width, from 0.25w to 0.75w, and each head is w/2 tall. A
 * 100 by 300 box therefore gives heads over y 0–50 and y 250–300.
 */
using CalraRio.SVG;

public class SvgShape_DoubleArrowVertical : SVGShape
{
    public SvgShape_DoubleArrowVertical(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {
    }

    protected override string GetBody()
    {
        float width = GetWidth();
        float height = GetHeight();

        if (height / width > 1f)
        {
            return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{1},{2} {5},{2} {5},{3} {1},{3} {6},{4} {8},{3} {7},{3} {7},{2} {8},{2} {6},{1} \" {9} /></g>", new object[]
            {
                Style.Width / 2f,
                0,
                width / 2f,
                height - width / 2f,
                height,
                0.25f * width,
                0.5f * width,
                0.75f * width,
                width,
                Style.ToString()
            });
        }
        // When the box is not taller than it is wide, both head bases sit at h/2, so the two heads
        // meet in the middle with no shaft between them.
        return string.Format("<g transform=\"translate({0} {0})\"><polygon points =\"{1},{2} {5},{2} {5},{3} {1},{3} {6},{4} {8},{3} {7},{3} {7},{2} {8},{2} {6},{1} \" {9} /></g>", new object[]
        {
            Style.Width / 2f,
            0,
            height / 2f,
            height / 2f,
            height,
            0.25f * width,
            0.5f * width,
            0.75f * width,
            width,
            Style.ToString()
        });
    }
    }
