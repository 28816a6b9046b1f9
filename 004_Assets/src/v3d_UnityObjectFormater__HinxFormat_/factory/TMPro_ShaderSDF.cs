/*
 * Preset for the desktop TextMeshPro distance-field shader. Its property list is the underlay,
 * outline, face and glow keys, in that order. Its keywords come from a private list toggled
 * through OutlineON and UnderlayON, not from the base class cache.
 */
using System.Collections.Generic;

public class TMPro_ShaderSDF : TMPro_ShaderPropertiesBase
{
    public const string TAG = "TextMeshPro/Distance Field";
    public override string PresetName => "Distance Field";
    public override string ShaderName => TAG;

    List<string> keywords = new List<string>();
    /// <summary>
    /// The setter acts only on a change, so OUTLINE_ON is never added twice.
    /// </summary>
    public bool OutlineON
    {
        get
        {
            return keywords.Contains(OUTLINE_ON);
        }
        set
        {
            if (OutlineON != value)
            {
                SetOutline(value);
            }
        }
    }
    public bool UnderlayON
    {
        get
        {
            return keywords.Contains(UNDERLAY_ON);
        }
        set
        {
            if (UnderlayON != value)
            {
                SetUnderLay(value);
            }
        }
    }

    /// <summary>
    /// Turning underlay off also drops UNDERLAY_INNER, though nothing here adds that keyword.
    /// </summary>
    private void SetUnderLay(bool value)
    {
        if (value)
        {
            keywords.Add(UNDERLAY_ON);
        }
        else
        {
            keywords.Remove(UNDERLAY_ON);
            if (keywords.Contains(UNDERLAY_INNER))
            {
                keywords.Remove(UNDERLAY_INNER);
            }
        }
    }

    private void SetOutline(bool value)
    {
        if (value)
        {
            keywords.Add(OUTLINE_ON);
        }
        else
        {
            keywords.Remove(OUTLINE_ON);
        }
    }

    protected override TMPro_ShaderPropertyKey[] GetExtraKeys()
    {
        var keys = new List<TMPro_ShaderPropertyKey>();
        keys.AddRange(GetUnderlayKeys());
        keys.AddRange(GetOutlineKeys());
        keys.AddRange(GetFaceKeys());
        keys.AddRange(GetGlowKeys());
        return keys.ToArray();
    }

    /// <summary>
    /// Not reached through GetKeyWords here, because the override below returns this class's own
    /// list instead of the base assembly.
    /// </summary>
    internal override IEnumerable<string> GetKeyWordsExtra()
    {
        return null;
    }

    /// <summary>
    /// Returns a copy of the toggled list; copyProperties in TMPro_FontFactory takes keywords from
    /// the origin material instead.
    /// </summary>
    protected override string[] GetKeyWords()
    {
        return keywords.ToArray();
    }
}
