/*
 * Edits the timing and background of one MonoVisionCanvas and previews background changes live.
 * setOn stores the canvas as reference, fills the controls from it and keeps a SerializeClone
 * snapshot in canStore. SetOff writes the snapshot's timing and background fields back onto the
 * reference and then clears both, so closing undoes a preview that was not applied. Apply writes
 * the controls to the reference and re-snapshots before closing. Apply To All writes clamped
 * values to every MonoVisionCanvas in the scene and leaves the panel open. A static single
 * instance lets other code open the panel and ask whether it is showing.
 */
using CalraRio.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Vision.Animation;
using Vision.Module;

[DefaultExecutionOrder(1)]//面板的数字框先启动(默认值),再隐藏面板
public class CanvasSettingPanel : MonoBehaviour
{
    /// <summary>
    /// Holds the Time.time of the last SetOff or OnDisable.
    /// </summary>
    private static float setOffTime;

    [SerializeField]
    private GroupBackgroundProperties FillBg;

    [SerializeField]
    private UINumberBoxF m_EnterTime;
    [SerializeField]
    private UINumberBoxF m_StayTime;

    [SerializeField]
    private Toggle m_ShowOnCurrentOnly;

    public UIButton m_Apply;
    public UIButton m_ApplyToAll;

    private MonoVisionCanvas reference;

    private VisionCanvas canStore;

    private static CanvasSettingPanel single { get; set; }

    internal static bool IsOn => single && single.gameObject.activeInHierarchy;
    /// <summary>
    /// This is the current time plus the last close time, a sum and not the time elapsed since
    /// closing.
    /// </summary>
    internal static float SetOffTimeSpacing => Time.time + setOffTime;

    private void Start()
    {
        // This runs before single is set and while reference is null, so it only records the time,
        // schedules the lock release and hides the panel.
        SetOff();
        RegisterEvent();

        single = this;
        reference = null;
        FillBg.Init();
    }
    private void OnDestroy()
    {
        single = null;
    }
    private void OnDisable()
    {
        setOffTime = Time.time;
    }

    private void applyAllProperties()
    {
        float stayTime = m_StayTime.Value;
        float enterTime = m_EnterTime.Value;
        var fill = FillBg.GetBool();
        var bgc = FillBg.GetColor();
        var bga = FillBg.GetAlpha();
        // The colour is made opaque so that transparency comes only from BackgroundAlpha, on this
        // apply-to-all path.
        bgc.a = 1f;

        // For example, a stay time of 0.2 becomes 0.5, and an enter time of 30 becomes 20.
        stayTime = Mathf.Clamp(stayTime, 0.5f, 999f);
        enterTime = Mathf.Clamp(enterTime, 0.5f, 20f);
        var vcs = FindObjectsOfType<MonoVisionCanvas>();

        foreach (var item in vcs)
        {
            var cs = item.canvas;
            cs.StayTime = stayTime;
            cs.EnterTime = enterTime;
            cs.FillBackGround = fill;
            cs.BackgroundColor = bgc;
            cs.BackgroundAlpha = bga;
            // The toggle is inverted: when "show on current only" is on, AlwaysDisplay is false.
            cs.AlwaysDisplay = !m_ShowOnCurrentOnly.isOn;
        }
        // Re-snapshotting means a later SetOff restores the applied values and not the ones the
        // panel opened with.
        canStore = reference.canvas.SerializeClone();
        LoadingBlock.SetOn("应用全部中");
        VisionApp.MarkAsTemplateUpdate();
        CoroutineHelper.DoInLater(() =>
        {
            LoadingBlock.SetOff("");
        }, 0.35f);
    }

    private void applyProperties()
    {
        SetProperties(reference);
        VisionApp.MarkAsTemplateUpdate();
        // The snapshot must come before SetOff below, so that SetOff writes back the values just
        // applied.
        canStore = reference.canvas.SerializeClone();
        LoadingBlock.SetOn("应用中");
        VisionApp.MarkAsTemplateUpdate();
        CoroutineHelper.DoInLater(() =>
        {
            LoadingBlock.SetOff("");
        }, 0.25f);

        SetOff();
    }

    private void SetProperties(MonoVisionCanvas can)
    {
        if (!can) return;
        VisionCanvas cs = can.canvas;
        cs.StayTime = m_StayTime.Value;
        cs.EnterTime = m_EnterTime.Value;
        cs.FillBackGround = FillBg.GetBool();
        cs.BackgroundColor = FillBg.GetColor();
        cs.BackgroundAlpha = FillBg.GetAlpha();
        cs.AlwaysDisplay = !m_ShowOnCurrentOnly.isOn;
    }

    private void RegisterEvent()
    {
        m_Apply.OnClick.AddListener(applyProperties);
        m_ApplyToAll.OnClick.AddListener(applyAllProperties);
        FillBg.OnUpdateValue.AddListener(UpdatePreviewValue);
    }

    /// <summary>
    /// Only colour and alpha are previewed live; timing changes reach the canvas only on apply.
    /// </summary>
    private void UpdatePreviewValue()
    {
        if (!reference) return;
        reference.canvas.BackgroundColor = FillBg.GetColor();
        reference.canvas.BackgroundAlpha = FillBg.GetAlpha();
    }

    public void setOn(float height, MonoVisionCanvas mvc)
    {
        // A null canvas leaves the panel closed and its state untouched.
        if (mvc == null) return;
        {
            reference = mvc;

            UserDragMoveObject.current = null;
            // The lock set here is released by SetOff 0.5 seconds after closing.
            GroupPreviewItemV2.GPILocker = true;
            gameObject.SetActive(true);
            Vector3 pos = transform.position;
            // For example, a height of 100 gives 78, which is clamped up to 160.
            pos.y = height - 22; //位置补正
            pos.y = Mathf.Clamp(pos.y, 160, 20480);
            transform.position = pos;

            m_ShowOnCurrentOnly.isOn = !reference.canvas.AlwaysDisplay;
            m_StayTime.SetValue(reference.canvas.StayTime);
            m_EnterTime.SetValue(reference.canvas.EnterTime);
            FillBg.SetValues(reference.canvas.FillBackGround, reference.canvas.BackgroundColor, reference.canvas.BackgroundAlpha);

            canStore = mvc.canvas.SerializeClone();
        }
    }


    /// <summary>
    /// Sets only the stay time on every canvas, with the same 0.5 to 999 clamp, and leaves the
    /// panel state alone.
    /// </summary>
    internal static void SetAllStageTime(float stayTime)
    {
        stayTime = Mathf.Clamp(stayTime, 0.5f, 999f);
        var vcs = FindObjectsOfType<MonoVisionCanvas>();
        foreach (var item in vcs)
        {
            item.canvas.StayTime = stayTime;
        }
    }

    /// <summary>
    /// Does nothing until an instance has run Start.
    /// </summary>
    public static void SetOn(float height, MonoVisionCanvas mvc)
    {
        if (single)
        {
            single.setOn(height, mvc);
        }
    }
    public void SetOff()
    {
        setOffTime = Time.time;

        if (reference)
        {
            reference.canvas.StayTime = canStore.StayTime;
            reference.canvas.EnterTime = canStore.EnterTime;
            reference.canvas.FillBackGround = canStore.FillBackGround;
            reference.canvas.BackgroundColor = canStore.BackgroundColor;
            reference.canvas.BackgroundAlpha = canStore.BackgroundAlpha;
        }

        CoroutineHelper.DoInLater(() => GroupPreviewItemV2.GPILocker = false, 0.5f);

        gameObject.SetActive(false);
        canStore = null;
        reference = null;
    }

    internal static bool GetState()
    {
        return IsOn;
    }
}
