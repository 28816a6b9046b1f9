/*
 * Floating drag preview that follows the mouse and shows either an image or a copy of some text.
 * The static SetOn overloads reach the instance registered in Start. Each marks it active and
 * fades the other kind of content out, and SetOff marks it inactive. Update eases the canvas group
 * alpha toward the active state instead of switching it at once.
 */
using SerializeField = UnityEngine.SerializeField;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(RawImage))]
public class DragDropDisplay : MonoBehaviour
{
    public static DragDropDisplay single { get; private set; }
    public static bool Active => single && single.active;

    RawImage rng;

    TMP_Text txt;
    [SerializeField] TMP_FontAsset _defaultFont;
    static TMP_FontAsset defaultFont;

    CanvasGroup Alpha;
    bool active;

    void Start()
    {
        Alpha = GetComponent<CanvasGroup>();
        Alpha.blocksRaycasts = false;
        rng = GetComponent<RawImage>() as RawImage;
        this.txt = GetComponentInChildren<TMP_Text>();
        single = this;

        defaultFont = _defaultFont;
    }
    private void Update()
    {
        transform.position = UserInputUtility.MousePosition;
        // Closes about 40% of the remaining gap per frame at 60 fps (23.75 / 60 ≈ 0.40), so an
        // alpha starting at 0 is near 0.4 after one frame.
        Alpha.alpha = Mathf.Lerp(Alpha.alpha, active ? 1 : 0, 23.75f * Time.deltaTime);

    }
    private void _set_off()
    {
        active = false;
        Alpha.blocksRaycasts = false;
    }

    private void _set_on()
    {
        active = true;
        Alpha.blocksRaycasts = true;
    }


    public static void SetOn(Texture t, float a)
    {
        // With no instance, the null-conditional yields null, which Unity's bool conversion treats
        // as false, so this logs and returns.
        if (!single?.rng)
        {
            Debug.LogError("未找到 显示元素");
            return;
        }
        single?._set_on();
        single.rng.texture = t;
        // The third argument ignores Time.timeScale, so the 0.125 s fade still runs when time is
        // paused.
        single.rng.CrossFadeAlpha(a, 0.125f, true);
        single.txt.alpha = 0;
    }
    public static void SetOff()
    {
        single?._set_off();
    }

    internal static void SetOn(TMP_Text text, int alpha = 1)
    {
        if (!single?.txt)
        {
            return;
        }
        single._set_on();
        single.txt.text = text.text;
        single.txt.font = text.font;
        single.txt.fontStyle = text.fontStyle;
        single.txt.alignment = text.alignment;
        single.txt.color = text.color;
        single.txt.alpha = alpha;
        single.rng.CrossFadeAlpha(0, 0.125f, true);
    }
    internal static void SetOn(string text, int alpha = 1)
    {
        if (!single?.txt)
        {
            return;
        }
        single._set_on();
        single.txt.text = text;
        // Plain strings use the font taken from the serialized field in Start, while the TMP_Text
        // overload copies font, style, alignment and color from its source.
        single.txt.font = defaultFont;
        single.txt.fontStyle = FontStyles.Normal;
        single.txt.alignment = TextAlignmentOptions.CenterGeoAligned;
        single.txt.color = Color.black;
        single.txt.alpha = 1;
        single.rng.CrossFadeAlpha(0, 0.125f, true);
    }
}
