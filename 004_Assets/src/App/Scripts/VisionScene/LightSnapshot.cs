/*
 * Captures a Light's settings into a plain object whose auto-properties can be read or changed
 * later without touching the light. TakeShot reads each supported value from the light once, at
 * the moment of the call. Later changes to the light are not reflected in the snapshot.
 */
using UnityEngine;

public class LightSnapshot
{
    public LightShadowCasterMode lightShadowCasterMode
    {
        get;
        set;
    }
    public float shadowRadius
    {
        get;
        set;
    }
    public float shadowAngle
    {
        get;
        set;
    }
    public LightShadows shadows
    {
        get;
        set;
    }
    public float shadowStrength
    {
        get;
        set;
    }
    public float[] layerShadowCullDistances
    {
        get;
        set;
    }
    public float cookieSize
    {
        get;
        set;
    }
    public Texture cookie
    {
        get;
        set;
    }
    public Vector2 areaSize
    {
        get;
        set;
    }
    public LightmapBakeType lightmapBakeType
    {
        get;
        set;
    }
    public int cullingMask
    {
        get;
        set;
    }
    public LightBakingOutput bakingOutput
    {
        get;
        set;
    }
    public float range
    {
        get;
        set;
    }
    public Flare flare
    {
        get;
        set;
    }
    public LightType type
    {
        get;
        set;
    }
    public float spotAngle
    {
        get;
        set;
    }
    public Color color
    {
        get;
        set;
    }
    public float colorTemperature
    {
        get;
        set;
    }
    public float bounceIntensity
    {
        get;
        set;
    }
    public int shadowCustomResolution
    {
        get;
        set;
    }
    public float shadowBias
    {
        get;
        set;
    }
    public float shadowNormalBias
    {
        get;
        set;
    }
    public float shadowNearPlane
    {
        get;
        set;
    }
    public float intensity
    {
        get;
        set;
    }

    /// <summary>
    /// Builds the snapshot by reading twenty of the light's properties in one object initializer.
    /// It does not read shadowRadius, shadowAngle, areaSize or lightmapBakeType, so those keep
    /// their default values: 0, a zero vector and the enum's zero value. cookie and flare are Unity
    /// objects held by reference, so the snapshot points at the same assets and does not hold
    /// copies of them.
    /// </summary>
    public static LightSnapshot TakeShot(Light light) => new LightSnapshot()
    {
        spotAngle = light.spotAngle,
        shadowBias = light.shadowBias,
        flare = light.flare,
        range = light.range,
        intensity = light.intensity,
        cookie = (light as Light).cookie,
        cookieSize = (light as Light).cookieSize,
        cullingMask = (light as Light).cullingMask,
        layerShadowCullDistances = (light as Light).layerShadowCullDistances,
        bakingOutput = (light as Light).bakingOutput,
        bounceIntensity = (light as Light).bounceIntensity,
        color = (light as Light).color,
        colorTemperature = (light as Light).colorTemperature,
        lightShadowCasterMode = (light as Light).lightShadowCasterMode,
        shadowCustomResolution = (light as Light).shadowCustomResolution,
        shadowNearPlane = (light as Light).shadowNearPlane,
        shadowNormalBias = (light as Light).shadowNormalBias,
        shadows = (light as Light).shadows,
        shadowStrength = (light as Light).shadowStrength,
        type = (light as Light).type
      
    }; 
}
