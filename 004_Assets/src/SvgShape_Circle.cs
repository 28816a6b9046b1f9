/*
 * Draws an ellipse that fills the viewBox, with each radius shrunk by half the stroke width so the
 * stroke, which is centred on the outline, stays inside. For example, a box 100 wide with stroke
 * width 4 gives cx 50 and rx 48, which puts the outer edge at 100.
 */
using CalraRio.SVG;

public class SvgShape_Circle : SVGShape
{
    public SvgShape_Circle(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {
    }

    protected override string GetBody()
    {
        float width = viewBox.width;
        float height = viewBox.height;
        return string.Format("<ellipse cx=\"{0}\" cy=\"{1}\" rx=\"{2}\" ry=\"{3}\" {4} />", new object[]
        {
            width / 2f,
            height / 2f,
            (width - Style.Width) / 2f,                 //short aixs must be minus width of stroke to format circle
            (height - Style.Width) / 2f,
            Style.ToString()
        });
    }
    }
