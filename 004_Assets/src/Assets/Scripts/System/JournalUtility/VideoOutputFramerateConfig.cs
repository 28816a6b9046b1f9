/*
 * Turns the frame-rate toggles into the fps value used for export, allowing rates above 24 only
 * when the access check passes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VideoOutputFramerateConfig : MonoBehaviour
{
    [SerializeField]
    FPSCfg[] connecters;
    [SerializeField]
    float fps = 24;
    public float Fps => fps;

    private int frameRate { get; set; }

    [Serializable]
    class FPSCfg
    {
        public string name;
        public float Count;
        public Toggle toggle;
        public FPSCfg(Toggle toggle)
        {
            this.toggle = toggle;
            this.name = toggle.transform.parent.name;
        }
    }

    /// <summary>
    /// Editor reset: creates one entry per child toggle, named after its parent; Count stays 0
    /// until it is set in the inspector.
    /// </summary>
    private void Reset()
    {
        var toggles = GetComponentsInChildren<Toggle>();
        connecters = new FPSCfg[toggles.Length];

        for (int i = 0; i < toggles.Length; i++)
        {
            connecters[i] = new FPSCfg(toggles[i]);
        }
    }

    private void Start()
    {
        RegisterEvent();
    }

    private void RegisterEvent()
    {
        for (int i = 0; i < connecters.Length; i++)
        {
            connecters[i].toggle.onValueChanged.AddListener(FramerateChangeCheck);
        }
        // Applies the toggle state that is already set at start-up.
        FramerateChangeCheck(true);
    }

    private void FramerateChangeCheck(bool arg0)
    {
        if (!arg0)
            return;

        // Every toggle that is on is applied in order, so the last one wins.
        for (int i = 0; i < connecters.Length; i++)
        {
            if (connecters[i].toggle.isOn)
            {
                TryInvokeChangeFrameRate(connecters[i]);
            }
        }
    }

    /// <summary>
    /// Counts of 24 or less all give 24, e.g. 15 gives 24.
    /// </summary>
    private void TryInvokeChangeFrameRate(FPSCfg fPSCfg)
    {
        if (fPSCfg.Count > 24)
        {
            if (!VisionApp.AccessRight("1,2,3"))
            {
                FallBackTo24FPS();
            }
            else
            {
                fps = fPSCfg.Count;
            }
        }
        else
        {
            fps = 24;
        }
    }

    /// <summary>
    /// Turns on the first toggle and turns off the rest. Setting isOn raises onValueChanged, which
    /// re-runs the check, so fps then comes from the first entry.
    /// </summary>
    private void FallBackTo24FPS()
    {
        for (int i = 0; i < connecters.Length; i++)
        {
            if (i < 1)
            {
                connecters[i].toggle.isOn = true;
                continue;
            }
            connecters[i].toggle.isOn = false;
        }
    }
}
