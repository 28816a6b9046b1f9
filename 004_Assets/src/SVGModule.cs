/// <summary>
/// Plain data holder for a shape's type name, size, stroke style and config string; it converts to
/// bool as "not null".
/// </summary>
public class SVGModule
{
    public string Type { get; set; }
    public float Width { get; set; }
    public float Height { get; set; }
    public StrokeStyle Style { get; set; }
    public string Config { get; set; }

    public static implicit operator bool(SVGModule module)
    {
        return module != null;
    }
}
