/*
 * Extension methods convert between a Unity Light and a LightData record. FromData copies the
 * stored settings onto the light. CreateData makes a new record and has it read from the light.
 */
using UnityEngine;

namespace com.unity.localize
{
    /// <summary>
    /// 灯光与其数据之间的转换
    /// </summary>
    public static class VisionHelper
    {
        /// <summary>
        /// 用数据还原灯光
        /// </summary>
        public static void FromData(this Light light, LightData data)
        {
            light.lightShadowCasterMode = data.lightShadowCasterMode;
            light.shadows = data.shadows;
            light.renderMode = data.renderMode;
            light.lightmapBakeType = data.lightmapBakeType;
            light.type = data.type;
            light.shadowRadius = data.shadowRadius;
            light.shadowAngle = data.shadowAngle;
            light.shadowStrength = data.shadowStrength;
            // The per-layer cull distances are cloned so the light and the data do not share one
            // array; a null array stays null.
            light.layerShadowCullDistances = (float[])data.layerShadowCullDistances?.Clone();
            light.cookieSize = data.cookieSize;
            light.cullingMask = data.cullingMask;
            light.range = data.range;
            light.spotAngle = data.spotAngle;
            light.colorTemperature = data.colorTemperature;
            light.bounceIntensity = data.bounceIntensity;
            light.shadowCustomResolution = data.shadowCustomResolution;
            light.shadowBias = data.shadowBias;
            light.shadowNormalBias = data.shadowNormalBias;
            light.shadowNearPlane = data.shadowNearPlane;
            light.intensity = data.intensity;
            light.bakingOutput = data.bakingOutput;
            light.areaSize = data.areaSize;
            light.color = data.color;
        }

        /// <summary>
        /// 从灯光创建数据
        /// </summary>
        public static LightData CreateData(this Light light)
        {
            var data = new LightData();
            // Reading is delegated to LightData.ReadFromLight, so the fields captured there decide
            // what FromData can later restore.
            data.ReadFromLight(light);
            return data;
        }
    }
}
