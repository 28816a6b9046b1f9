/*
 * Holds a copy of a Unity Light's settings so they can be stored with a project. The defaults
 * below apply until ReadFromLight fills every property from a live Light. Clone makes an
 * independent copy. The per-layer cull distance array is copied in both paths, so a LightData
 * never shares that array with a light or with another LightData.
 */
using UnityEngine;

/// <summary>
/// 灯光的设置数据（随工程保存的灯光参数）
/// </summary>
public class LightData
{
    public LightShadowCasterMode lightShadowCasterMode { get; set; }
    public LightShadows shadows { get; set; }
    public LightRenderMode renderMode { get; set; }
    public LightmapBakeType lightmapBakeType { get; set; } = LightmapBakeType.Realtime;
    public LightType type { get; set; } = LightType.Directional;
    public float shadowRadius { get; set; }
    public float shadowAngle { get; set; }
    public float shadowStrength { get; set; } = 1f;
    /// <summary>
    /// One entry per Unity layer, 32 in all.
    /// </summary>
    public float[] layerShadowCullDistances { get; set; } = new float[32];
    public float cookieSize { get; set; } = 10f;
    public int cullingMask { get; set; } = -1;
    public float range { get; set; } = 10f;
    public float spotAngle { get; set; } = 30f;
    public float colorTemperature { get; set; } = 6570f;
    public float bounceIntensity { get; set; } = 1f;
    public int shadowCustomResolution { get; set; } = -1;
    public float shadowBias { get; set; } = 0.02f;
    public float shadowNormalBias { get; set; } = 0.1f;
    public float shadowNearPlane { get; set; } = 0.1f;
    public float intensity { get; set; } = 1f;
    /// <summary>
    /// The default output describes a realtime bake, matching the lightmapBakeType default above.
    /// </summary>
    public LightBakingOutput bakingOutput { get; set; } = new LightBakingOutput { probeOcclusionLightIndex = -1, occlusionMaskChannel = -1, lightmapBakeType = LightmapBakeType.Realtime, mixedLightingMode = MixedLightingMode.Shadowmask };
    public Vector2 areaSize { get; set; } = new Vector2(1f, 1f);
    public Color color { get; set; } = Color.white;

    /// <summary>
    /// 从灯光读取数据
    /// </summary>
    public void ReadFromLight(Light light)
    {
        lightShadowCasterMode = light.lightShadowCasterMode;
        shadows = light.shadows;
        renderMode = light.renderMode;
        lightmapBakeType = light.lightmapBakeType;
        type = light.type;
        shadowRadius = light.shadowRadius;
        shadowAngle = light.shadowAngle;
        shadowStrength = light.shadowStrength;
        // Cloning gives this data its own array, so later edits here do not reach the light's
        // array. A null array is replaced with 32 zeros.
        layerShadowCullDistances = light.layerShadowCullDistances == null ? new float[32] : (float[])light.layerShadowCullDistances.Clone();
        cookieSize = light.cookieSize;
        cullingMask = light.cullingMask;
        range = light.range;
        spotAngle = light.spotAngle;
        colorTemperature = light.colorTemperature;
        bounceIntensity = light.bounceIntensity;
        shadowCustomResolution = light.shadowCustomResolution;
        shadowBias = light.shadowBias;
        shadowNormalBias = light.shadowNormalBias;
        shadowNearPlane = light.shadowNearPlane;
        intensity = light.intensity;
        bakingOutput = light.bakingOutput;
        areaSize = light.areaSize;
        color = light.color;
    }

    public LightData Clone()
    {
        // MemberwiseClone copies value fields and structs directly but would leave the array
        // shared, so the next line replaces it.
        var data = (LightData)MemberwiseClone();
        // The null-conditional keeps a null array as null instead of throwing.
        data.layerShadowCullDistances = (float[])layerShadowCullDistances?.Clone();
        return data;
    }
}
