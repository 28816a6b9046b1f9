/*
 * Groups a font and a text style into one preset value.
 */
using Vision.Module;

public class VisionTextPreset
{
    public VisionFontInfo Font { get; set; }

    public VisionTextStyle Style { get; set; }
}
