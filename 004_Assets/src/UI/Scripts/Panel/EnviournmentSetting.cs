/*
 * Edits the scene's sun light through a panel with an on/off switch, a colour, an intensity and
 * two angle fields. Start schedules a coroutine that waits one second, finds the MonoVisionLight,
 * fills the fields from its data and only then subscribes to control events. Before that point,
 * control edits reach no handler. Each handler writes straight to the Light and calls MVL.Flush.
 * Angle changes also rotate the light's transform and store the angles in the VisionLight
 * location. Switching off stores a clone of the light data in PanelSaveData and removes the sun;
 * switching on recreates the sun from a clone of that data.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using CalraRio.Unity;
using Vision;
public class EnviournmentSetting : EditorPanel<EnviournmentSetting>
{
    [SerializeField] UserSwitch Switch;
    //色相示
    [SerializeField] ColorItem ColorField;
    [SerializeField] IN_NumberBox SunIntensity;
    [SerializeField] IN_NumberBox Angle_x;
    [SerializeField] IN_NumberBox Angle_y;
    [SerializeField] Button ButtonReset;
    [SerializeField] CanvasGroup alpha;


    /// <summary>
    /// Keeps the light settings between switching the sun off and on again. It stays null until the
    /// first toggle, and a default VisionLight is used when none was saved.
    /// </summary>
    private VisionLight PanelSaveData;

    private void OnShowPanel()
    {
        ReDrawPanel();
    }

    private void OnHidePanel()
    {
        SaveVisionLight();
    }

    private void ReDrawPanel()
    {

        // The chained assignment gives HasLight to Switch.IsOn, interactable and blocksRaycasts.
        // Without a light the controls are locked and dimmed to 0.25 alpha.
        alpha.blocksRaycasts = alpha.interactable = Switch.IsOn = HasLight;
        alpha.alpha = Switch.IsOn ? 1 : .25f;

        if (HasLight == false)
        {
            return;
        }

        // Stored angles go through the same VisionHelper conversion that GetPanelAngle applies, so
        // the fields and the data hold the same form.
        Vector3 angles = VisionHelper.GetMinisizeEqualsAngle(VisionLight.location.EulerAngles);
        Angle_x.SetValue(angles.x);
        Angle_y.SetValue(angles.y);
        SunIntensity.SetValue(Sunlight.intensity);
        this.ColorField.Color = Sunlight.color;
    }

    private void SaveVisionLight()
    {
        FlushVisionLightData();
    }

    /// <summary>
    /// 代理
    /// </summary>
    private MonoVisionLight MVL { get; set; }
    /// <summary>
    /// Uses Unity's bool conversion of Light, which is false when MVL is null or its Light is
    /// missing or destroyed.
    /// </summary>
    public bool HasLight => Sunlight;
    public Light Sunlight => MVL?.Light;
    public VisionLight VisionLight => MVL?.LightData;

    void Start()
    {
        CoroutineHelper.PushCoroutine(WaitVisionEditorInitFinished());

        if(!alpha)
        {
            alpha = GetComponentInChildren<CanvasGroup>();
        }
    }

    private void OnDestroy()
    {
        UnSubscribeEvent();
    }

    void Update()
    {
        // While the panel and switch are on, the panel angles are rewritten into the light data
        // every frame. The location is read into a local, changed and assigned back, so each
        // change goes through the location setter.
        if (isOn && Switch.IsOn && this.VisionLight != null)
        {
            TransformData td = this.VisionLight.location;
            td.EulerAngles = GetPanelAngle();
            this.VisionLight.location = td;
        }
    }

    private IEnumerator WaitVisionEditorInitFinished()
    {
        // A fixed one-second delay before the light is looked up and the events are wired.
        yield return new WaitForSeconds(1);
        Preinit();
        ReDrawPanelFromData();
        SubscribeEvent();
    }

    private void Preinit()
    {
        MVL = FindObjectOfType<MonoVisionLight>();
        ReDrawPanelFromData();
    }

    private void SubscribeEvent()
    {
        Switch.OnValueChanged.AddListener(OnLightStateChange);
        ColorField.OnValueChanged.AddListener(OnSunColorChanged);
        SunIntensity.OnValueChanged.AddListener(SunIntensityChanged);
        Angle_x.OnValueChanged.AddListener(AngleXChanged);
        Angle_y.OnValueChanged.AddListener(AngleYChanged);
        ButtonReset.onClick.AddListener(ResetSunlightProperties);
        OnVisibleChanged.AddListener(OnDisplayPanel);
    }

    private void UnSubscribeEvent()
    {
        Switch.OnValueChanged.RemoveListener(OnLightStateChange);
        ColorField.OnValueChanged.RemoveListener(OnSunColorChanged);
        SunIntensity.OnValueChanged.RemoveListener(SunIntensityChanged);
        Angle_x.OnValueChanged.RemoveListener(AngleXChanged);
        Angle_y.OnValueChanged.RemoveListener(AngleYChanged);
        ButtonReset.onClick.RemoveListener(ResetSunlightProperties);
        OnVisibleChanged.RemoveListener(OnDisplayPanel);
    }

    private void OnDisplayPanel(bool arg0)
    {
        
    }

    private void ResetSunlightProperties()
    {
        // A fresh VisionLight supplies the default colour and location; only the intensity is
        // overridden, to 0.7.
        VisionLight lg = new VisionLight();
        lg.light.intensity = .7f;
        ColorField.Color = lg.light.color;
        // Called explicitly so the colour reaches the light even though it was set on the field
        // directly.
        OnSunColorChanged(ColorField.Color);
        SunIntensity.SetValue(lg.light.intensity, true);

        Vector3 angles = VisionHelper.GetMinisizeEqualsAngle(lg.location.EulerAngles);
        Angle_x.SetValue(angles.x, true);
        Angle_y.SetValue(angles.y, true);

        MVL?.Flush();
    }

    private void AngleYChanged(float arg0)
    {
        OnAngleChanged();
    }

    /// <summary>
    /// Needs MVL and VisionLight to be non-null. It rotates the light's transform and records the
    /// same angles in the light data.
    /// </summary>
    private void OnAngleChanged()
    {
        MVL.transform.localRotation = Quaternion.Euler(GetPanelAngle());
        TransformData td = this.VisionLight.location;
        td.EulerAngles = GetPanelAngle();
        this.VisionLight.location = td;
    }

    private void AngleXChanged(float arg0)
    {
        OnAngleChanged();
    }

    private void SunIntensityChanged(float arg0)
    {
        // Assumes a sun exists; Sunlight is null once the light has been removed.
        Sunlight.intensity = arg0;
        MVL.Flush();
    }

    private void OnSunColorChanged(Color arg0)
    {
        Sunlight.color = arg0;
        MVL.Flush();
    }

    private void OnLightStateChange(bool arg0)
    {
        alpha.interactable = alpha.blocksRaycasts = arg0;
        alpha.alpha = arg0 ? 1 : .25f;

        if (arg0)
        {
            // The saved data is cloned before it is handed to the editor, so edits to the live
            // light do not change the saved copy.
            if (PanelSaveData == null)
            {
                PanelSaveData = new VisionLight();
            }
            MVL = VisionApp.Editor.SetSunlight(PanelSaveData.Clone());
            // Pushes the current panel values onto the new light, so they take precedence over the
            // values cloned from PanelSaveData.
            ApplyMVLSunInfo();
        }
        else
        {
            if(this.VisionLight == null)
            {
                Debug.LogFormat($"{arg0} has generate new light");
                PanelSaveData = new VisionLight();
            }
            else
            {
                // The panel values are flushed into the light data before cloning, so the saved
                // copy holds the latest edits.
                FlushVisionLightData();
                PanelSaveData = this.VisionLight.Clone(); 
            }
            VisionApp.Editor.RemoveSunlight();
        }
    }

    private void ApplyMVLSunInfo()
    {
        OnAngleChanged();
        OnSunColorChanged(ColorField.Color);
        SunIntensityChanged(SunIntensity.Value);
    }

    private void FlushVisionLightData()
    {
        // Unity's bool conversion returns early when the light is missing or destroyed.
        if (!MVL)
        {
            return;
        }
        MVL.transform.localRotation = Quaternion.Euler(GetPanelAngle());
        Sunlight.intensity = SunIntensity.Value;
        Sunlight.color = ColorField.Color;
        TransformData td = this.VisionLight.location;
        td.EulerAngles = GetPanelAngle();
        this.VisionLight.location = td;
    }

    private Vector3 GetPanelAngle()
    {
        // Z is always 0; only the two panel angles are used.
        return VisionHelper.GetMinisizeEqualsAngle(new Vector3(Angle_x.Value, Angle_y.Value, 0));
    }

    private void ReDrawPanelFromData()
    {
        alpha.blocksRaycasts = alpha.interactable = Switch.IsOn = HasLight;
        alpha.alpha = Switch.IsOn ? 1 : .25f;

        if (HasLight == false)
        {
            return;
        }

        Vector3 angles = VisionHelper.GetMinisizeEqualsAngle(VisionLight.location.EulerAngles);
        Angle_x.SetValue(angles.x);
        Angle_y.SetValue(angles.y);
        SunIntensity.SetValue(Sunlight.intensity);
        this.ColorField.Color = Sunlight.color;
    }

}
