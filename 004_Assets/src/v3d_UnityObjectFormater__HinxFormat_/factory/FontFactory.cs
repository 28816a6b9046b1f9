/*
 * Describes the material properties of the two TextMeshPro distance-field shaders and copies those
 * properties between materials. TMPro_ShaderPropertiesBase merges an empty base list with the keys
 * each subclass returns from GetExtraKeys and caches the result. It also supplies static lists for
 * the face, outline, underlay and glow groups. TMPro_FontFactory keeps one preset per shader and
 * picks the preset whose shader name matches a material. It then copies each listed Float, Color
 * or Texture value found on both materials, followed by the origin's shader keywords.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;

public abstract class TMPro_ShaderPropertiesBase : TMPro_FontStylePresetModel
{
    /// <summary>
    /// Cache filled by ReassamleKeywords on the first read of Keywords while it is empty.
    /// </summary>
    List<string> keyWords = new List<string>();
    /// <summary>
    /// Cache filled by UpdateStoredValue; stays null until Properties is first read.
    /// </summary>
    TMPro_ShaderPropertyKey[] stored;
    public const string OUTLINE_ON = "OUTLINE_ON";
    public const string UNDERLAY_ON = "UNDERLAY_ON";
    public const string UNDERLAY_INNER = "UNDERLAY_INNER";
    public const string BEVEL_ON = "BEVEL_ON";
    public const string GLOW_ON = "GLOW_ON";

    /// <summary>
    /// Subclass hook whose result is appended after the base keywords.
    /// </summary>
    internal abstract IEnumerable<string> GetKeyWordsExtra();
    protected abstract TMPro_ShaderPropertyKey[] GetExtraKeys();
    public override TMPro_ShaderPropertyKey[] Properties
    {
        get
        {
            return GetProperties();
        }
    }

    public override string[] Keywords => GetKeyWords();

    TMPro_ShaderPropertyKey[] GetProperties()
    {
        // An empty cached array counts as unset, so an empty key list is rebuilt on every read.
        if (stored == null || stored.Length == 0)
            UpdateStoredValue();
        return stored;
    }
    /// <summary>
    /// Returns a new array on each call; the list is reassembled only while it holds no entries.
    /// </summary>
    protected virtual string[] GetKeyWords()
    {
        if (keyWords.Count <= 0)
        {
            ReassamleKeywords();
        }
        return keyWords.ToArray();
    }

    private void ReassamleKeywords()
    {
        keyWords = new List<string>();
        keyWords.AddRange(GetKeyWordsBase());
        keyWords.AddRange(GetKeyWordsExtra());
    }

    /// <summary>
    /// Base keys come first and subclass keys follow. GetBaseKeys returns nothing, so stored equals
    /// the subclass list.
    /// </summary>
    private void UpdateStoredValue()
    {
        var BaseP = GetBaseKeys();
        var extraP = GetExtraKeys();
        stored = new TMPro_ShaderPropertyKey[BaseP.Length + extraP.Length];
        BaseP.CopyTo(stored, 0);
        extraP.CopyTo(stored, BaseP.Length);
    }

    private TMPro_ShaderPropertyKey[] GetBaseKeys()
    {
        return new TMPro_ShaderPropertyKey[0];
    }

    protected virtual IEnumerable<string> GetKeyWordsBase()
    {
        return new string[0];
    }



    /// <summary>
    /// Returns the same underlay list as the desktop shader.
    /// </summary>
    protected static TMPro_ShaderPropertyKey[] GetUnderlayKeysMobile()
    {
        return GetUnderlayKeys();
    }
    protected static TMPro_ShaderPropertyKey[] GetUnderlayKeys()
    {
        return new TMPro_ShaderPropertyKey[]
        {
             new TMPro_ShaderPropertyKey(){Name="_UnderlayColor",Type = TMPro_ShaderPropertyType.Color },
             new TMPro_ShaderPropertyKey(){Name="_UnderlayOffsetX",Type = TMPro_ShaderPropertyType.Float },
             new TMPro_ShaderPropertyKey(){Name="_UnderlayOffsetY",Type = TMPro_ShaderPropertyType.Float },
             new TMPro_ShaderPropertyKey(){Name="_UnderlayDilate",Type = TMPro_ShaderPropertyType.Float },
             new TMPro_ShaderPropertyKey(){Name="_UnderlaySoftness",Type = TMPro_ShaderPropertyType.Float },
        };
    }

    /// <summary>
    /// Matches GetOutlineKeys without its texture and UV-speed entries.
    /// </summary>
    protected static TMPro_ShaderPropertyKey[] GetOutlineKeysMobile()
    {
        return new TMPro_ShaderPropertyKey[]
        {
             new TMPro_ShaderPropertyKey(){Name="_OutlineColor",Type = TMPro_ShaderPropertyType.Color },
             new TMPro_ShaderPropertyKey(){Name="_OutlineWidth",Type = TMPro_ShaderPropertyType.Float },
             new TMPro_ShaderPropertyKey(){Name="_OutlineSoftness",Type = TMPro_ShaderPropertyType.Float },
        };
    }
    protected static TMPro_ShaderPropertyKey[] GetOutlineKeys()
    {
        return new TMPro_ShaderPropertyKey[]
        {
             new TMPro_ShaderPropertyKey(){Name="_OutlineColor",Type = TMPro_ShaderPropertyType.Color },
             new TMPro_ShaderPropertyKey(){Name="_OutlineWidth",Type = TMPro_ShaderPropertyType.Float },
             new TMPro_ShaderPropertyKey(){Name="_OutlineSoftness",Type = TMPro_ShaderPropertyType.Float },
             new TMPro_ShaderPropertyKey(){Name="_OutlineTex",Type = TMPro_ShaderPropertyType.Texture },
             new TMPro_ShaderPropertyKey(){Name="_OutlineUVSpeedX",Type = TMPro_ShaderPropertyType.Float },
             new TMPro_ShaderPropertyKey(){Name="_OutlineUVSpeedY",Type = TMPro_ShaderPropertyType.Float },
        };
    }
    /// <summary>
    /// The mobile face list keeps only colour and dilate.
    /// </summary>
    protected static TMPro_ShaderPropertyKey[] GetFaceKeysMobile()
    {
        return new TMPro_ShaderPropertyKey[]
        {
            new TMPro_ShaderPropertyKey(){Name="_FaceColor",Type = TMPro_ShaderPropertyType.Color },
            new TMPro_ShaderPropertyKey(){Name="_FaceDilate",Type = TMPro_ShaderPropertyType.Float },
        };
    }
    protected static TMPro_ShaderPropertyKey[] GetFaceKeys()
    {
        return new TMPro_ShaderPropertyKey[]
        {
            new TMPro_ShaderPropertyKey(){Name="_FaceColor",Type = TMPro_ShaderPropertyType.Color },
            new TMPro_ShaderPropertyKey(){Name="_FaceDilate",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_FaceTex",Type = TMPro_ShaderPropertyType.Texture },
            new TMPro_ShaderPropertyKey(){Name="_FaceUVSpeedX",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_FaceUVSpeedY",Type = TMPro_ShaderPropertyType.Float },
        };
    }
    protected static TMPro_ShaderPropertyKey[] GetGlowKeys()
    {
        return new TMPro_ShaderPropertyKey[]
        {
            new TMPro_ShaderPropertyKey(){Name="_GlowColor",Type = TMPro_ShaderPropertyType.Color },
            new TMPro_ShaderPropertyKey(){Name="_GlowOffset",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_GlowInner",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_GlowOuter",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_GlowPower",Type = TMPro_ShaderPropertyType.Float },
        };
    }

    /// <summary>
    /// The bump, light and bevel lists are instance methods, and neither SDF preset's GetExtraKeys
    /// includes them.
    /// </summary>
    protected TMPro_ShaderPropertyKey[] GetBumpMapKeys()
    {
        return new TMPro_ShaderPropertyKey[]
{
            new TMPro_ShaderPropertyKey(){Name="_BumpMap",Type = TMPro_ShaderPropertyType.Texture },
            new TMPro_ShaderPropertyKey(){Name="_BumpOutline",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_BumpFace",Type = TMPro_ShaderPropertyType.Float },

};

    }
    protected TMPro_ShaderPropertyKey[] GetLightKeys()
    {
        return new TMPro_ShaderPropertyKey[]
{
            new TMPro_ShaderPropertyKey(){Name="_LightAngle",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_SpecularColor",Type = TMPro_ShaderPropertyType.Color },
            new TMPro_ShaderPropertyKey(){Name="_SpecularPower",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_Reflectivity",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_Diffuse",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_Ambient",Type = TMPro_ShaderPropertyType.Float },


};

    }
    protected TMPro_ShaderPropertyKey[] GetBevelKeys()
    {
        return new TMPro_ShaderPropertyKey[]
{
            new TMPro_ShaderPropertyKey(){Name="_Bevel",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_BevelOffset",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_BevelWidth",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_BevelClamp",Type = TMPro_ShaderPropertyType.Float },
            new TMPro_ShaderPropertyKey(){Name="_BevelRoundness",Type = TMPro_ShaderPropertyType.Float },
};

    }
}

public abstract class TMPro_ShaderPropertiesModel
{
    public abstract string ShaderName { get; }
    public abstract TMPro_ShaderPropertyKey[] Properties { get; }
    public abstract string[] Keywords { get; }
}

/// <summary>
/// One preset instance per shader is built in the constructor and reused for every copy.
/// </summary>
public class TMPro_FontFactory
{
    /// <summary>
    /// Gates only the unmatched-property warning; the per-property copy log always prints.
    /// </summary>
    public static bool OutputLog = true;
    TMPro_FontStylePresetModel SDF;
    TMPro_FontStylePresetModel SDF_Mobile;
    public TMPro_FontFactory()
    {
        SDF = new TMPro_ShaderSDF();
        SDF_Mobile = new TMPro_ShaderSDFMobile();
    }

    /// <summary>
    /// The copy constructor takes origin's shader and properties, and shaderKeywords is then
    /// assigned explicitly as well.
    /// </summary>
    public Material DuplicateMaterial(Material origin)
    {
        var mater = origin;
        return new Material(mater) { shaderKeywords = mater.shaderKeywords };
    }

    public void CopyPropertiesTMProBaseOnOrigin(Material target, Material origin)
    {
        if (!target)
            return;
        if (!origin)
            return;

        // The preset is chosen by the origin's shader name. A name matching neither TAG leaves
        // target untouched.
        var originShaderName = origin?.shader?.name;
        if (string.IsNullOrEmpty(originShaderName))
            return;
        if (originShaderName == TMPro_ShaderSDF.TAG)
        
            copyProperties(target, origin, SDF);
        else if (originShaderName == TMPro_ShaderSDFMobile.TAG)

            copyProperties(target, origin, SDF_Mobile);
        
    }
    public void CopyPropertiesTMPro(Material target, Material origin)
    {
        if (!target)
            return;
        if (!origin)
            return;

        // Here the preset is chosen by the target's shader name, so nothing is copied unless
        // target already uses one of the two shaders.
        var originShaderName = target?.shader?.name;
        if (string.IsNullOrEmpty(originShaderName))
            return;
        if (originShaderName == TMPro_ShaderSDF.TAG)

            copyProperties(target, origin, SDF);
        else if (originShaderName == TMPro_ShaderSDFMobile.TAG)

            copyProperties(target, origin, SDF_Mobile);
    }

    /// <summary>
    /// The target's shader is replaced first with the shader found by the preset's name, so
    /// HasProperty on target checks that shader.
    /// </summary>
    private void copyProperties(Material target, Material origin, TMPro_FontStylePresetModel mod)
    {
        target.shader = Shader.Find(mod.ShaderName);
        foreach (var p in mod.Properties)
        {
            // For two mobile materials, _FaceColor exists on both and is copied with SetColor, and
            // the continue then skips the warning.
            if (target.HasProperty(p.Name) && origin.HasProperty(p.Name))
            {
                Debug.Log("Copy Property " + p.Name);
                switch (p.Type)
                {
                    case TMPro_ShaderPropertyType.Float:
                        target.SetFloat(p.Name, origin.GetFloat(p.Name));
                        continue;
                    case TMPro_ShaderPropertyType.Color:
                        target.SetColor(p.Name, origin.GetColor(p.Name));
                        continue;
                    case TMPro_ShaderPropertyType.Texture:
                        target.SetTexture(p.Name, origin.GetTexture(p.Name));
                        continue;
                }
            }
            // Reached when a property is missing from either material or its type is none of the
            // three cases above.
            if(OutputLog)
            Debug.LogWarning("Unmatched property " + p.Name);
        }
        {
            // The target's keyword set is replaced whole by the origin's, not by the preset's own
            // keyword list.
            var keywords = new List<string>(origin.shaderKeywords);

            target.shaderKeywords = keywords.ToArray();

        }
    }
}
