/*
 * Binds a VisionLight record to this object's Unity Light. Deploy stores the record and applies
 * its light settings and location, and Flush reads the Light's current settings back into the
 * record.
 */
using com.unity.localize;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class MonoVisionLight : MonoVisionItem3D
{
    private Light _light;

    public VisionLight LightData { get; set; }

    public Light Light
    {
        get
        {
            if (!(bool)(Object)_light)
            {
                _light = GetComponent<Light>();
            }
            // If no Light is found, one is added, so the getter returns a component even when none
            // was present.
            if (!(bool)(Object)_light)
            {
                _light = gameObject.AddComponent<Light>();
            }
            return _light;
        }
    }

    public Vector3 EulerAngles
    {
        get
        {
            if (LightData != null)
            {
                return LightData.location.EulerAngles;
            }
            return Vector3.zero;
        }
        set
        {
            if (LightData != null)
            {
                // The location is read, changed and assigned back, so the new angles reach
                // LightData whether TransformData is a value type or a reference type.
                TransformData location = LightData.location;
                location.EulerAngles = value;
                LightData.location = location;
            }
            // The transform is updated even when LightData is null, in which case the getter keeps
            // returning Vector3.zero.
            transform.localEulerAngles = value;
        }
    }

    public override void Flush()
    {
        LightData.light.ReadFromLight(Light);
    }

    public void Deploy(VisionLight sunlight)
    {
        LightData = sunlight;
        com.unity.localize.VisionHelper.FromData(Light, sunlight.light);
        ClassesHelperForLocalize.FromData(base.transform, sunlight.location);
    }

    public override string GetUID()
    {
        // Every instance reports this same fixed id.
        return "global-light";
    }
}
