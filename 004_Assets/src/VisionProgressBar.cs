/*
 * Static helpers that open the shared progress panel with a title, tips, a percentage and a slider
 * value, or close it. The Async variants hand the same calls to CoroutineHelper as a job.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using SerializeField = UnityEngine.SerializeField;
using CalraRio.Unity;

public class VisionProgressBar : EditorPanel<VisionProgressBar>
{
    [SerializeField] Text title, ProgressText, tipsText;
    [SerializeField] Slider progressSlider;

    protected override void Awake()
    {
        base.Awake();

    }

    public static void Show(float value, string tips, string title = "处理中")
    {
        instance.SetOn(null as EditorPanel, true);
        instance.title.text = title;
        // The text is not clamped but the slider is: 0.456 shows "45.60 %", while 1.2 shows
        // "120.00 %" with a full slider.
        instance.ProgressText.text = $"{(value * 100).ToString("F")} %";
        instance.tipsText.text = tips;
        instance.progressSlider.value = Mathf.Clamp01(value);
    }

    public static void Hide()
    {
        instance.SetOff(true);
    }

    internal static void ShowAsync(float value, string tips, string title = "处理中")
    {
        CoroutineHelper.PushJobImmediately(() =>
        {
            Show(value, tips, title);
        });
    }

    internal static void HideAync()
    {
        CoroutineHelper.PushJobImmediately(() =>
        {
            Hide();
        });
    }
}
