/*
 * Shows and hides one scene-wide loading overlay with a text label and a progress slider, through
 * static calls that act on the instance registered by Init. Every static method does nothing while
 * no instance is registered, and OnDestroy clears the registration. Show can schedule Hide one
 * second later, so a caller that needs the overlay through a long load passes false.
 */
using UnityEngine;
using UnityEngine.UI;
using CalraRio.Unity;

//编辑器加载时的加载遮罩
public class EditorLoadingMask : MonoBehaviour
{
    static EditorLoadingMask single;
    [SerializeField]
    Slider progressSlider;
    [SerializeField]
    Text textField;
    /// <summary>
    /// True only when an instance is registered and its GameObject is active in the hierarchy, so
    /// an inactive parent also gives false.
    /// </summary>
    internal static bool IsEditorLoadingMaskActive { get { return single && single.gameObject.activeInHierarchy; } }

    internal void Init()
    {
        single = this;
        // The overlay starts hidden as soon as it is registered.
        Hide();
    }

    void OnDestroy()
    {
        single = null;
    }
    public static void Show(bool killInOneSecound = true)
    {
        if (single)
        {
            single.gameObject.SetActive(true);
        }

        if (killInOneSecound)
        {
            // Scheduled even when no instance is registered; Hide checks again when it runs.
            CoroutineHelper.DoInLater(Hide, 1f);

        }
    }
    public static void Hide()
    {
        if (single)
        {
            single.gameObject.SetActive(false);
        }
    }
    public static void SetText(string txt, bool enableslider = true)
    {
        if (!single)
        {
            return;
        }
        single.textField.text = txt;
        single.progressSlider.gameObject.SetActive(enableslider);
    }
    public static void SetProgress(float progress)
    {
        if (!single)
        {
            return;
        }
        single.progressSlider.gameObject.SetActive(true);
        single.progressSlider.value = progress;
    }
    public static void SetPrecenttage(int precent)
    {
        if (!single)
        {
            return;
        }
        // Unlike SetProgress this leaves the slider's active state alone; for example 45 becomes
        // 0.45.
        single.progressSlider.value = precent / 100f;
    }
    public static void Set(string text, float progress)
    {
        if (!single)
        {
            return;
        }
        // SetText turns the slider on by default, and SetProgress then sets its value.
        SetText(text);
        SetProgress(progress);
    }

}
