/*
 * Describes a font that can be turned into a VisionFont through two sources. The IFP variant
 * copies name, thumbnail and CN support from an IFontDetailsProvider and builds the VisionFont
 * once, caching it. The Base variant registers the font file with FontManager when needed and then
 * looks the font up by FontName.
 */
using CalraRio.Network;
using IOPath = System.IO.Path;

using UnityEngine;

public abstract class VisionFontCreateInfo
{
    public Texture2D thunbnail
    {
        get;
        set;
    }
    public bool CNSupport
    {
        get;
        internal set;
    }
    public string FontName
    {
        get;
        internal set;
    }
    public abstract VisionFont GetVisionFont();
}
class VisionFontCreateInfoIFP : VisionFontCreateInfo
{
    IFontDetailsProvider provider;

    private VisionFont m_Font;

    public VisionFont Font
    {
        get
        {
            // Goes through GetVisionFont, which fills the same m_Font cache, so both paths build
            // the font at most once.
            if (m_Font == null)
            {
                m_Font = GetVisionFont();
            }
            return m_Font;
        }

        private set => m_Font = value;
    }
    public VisionFontCreateInfoIFP(IFontDetailsProvider dp)
    {
        provider = dp;
        thunbnail = dp.GetPreviewImage() as Texture2D;
        CNSupport = dp.isFontCN_Support();
        FontName = dp.GetFontName();            
    }

    public override VisionFont GetVisionFont()
    {
        if (m_Font == null)
        {
            var font=  provider.GetFont();
            m_Font = new VisionFont(provider.GetFontName(), CNSupport, font.sourceFontFile, font);
        }
        return m_Font;
    }
}
class VisionFontCreateInfoBase : VisionFontCreateInfo
{
    public FontFile fontFileReference
    {
        get;set;
    }

    public override VisionFont GetVisionFont()
    {
        // The registration check uses the file name without extension, so "dir/Title.ttf" is
        // checked as "Title". The lookup below then uses FontName.
        if (!FontManager.HasVisionFont(IOPath.GetFileNameWithoutExtension(fontFileReference.FilePath)))
        {
            FontManager.RegisterFont(VisionApp.FontCollection.BuildVisionFontFrom(fontFileReference, false));
        }
        return FontManager.GetVisionFont(FontName, false);
    }
}
