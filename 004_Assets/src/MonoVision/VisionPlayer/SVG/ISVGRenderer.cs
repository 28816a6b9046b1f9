/// <summary>
/// Turns SVG markup, passed in as one whole string, into rendered output.
/// </summary>
public interface ISVGRenderer 
{
    void Render(string svgText);
}
