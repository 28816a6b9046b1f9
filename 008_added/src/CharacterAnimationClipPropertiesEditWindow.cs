/*
 * A panel for editing a clip's length. SetOn stores the clip and its key, fills the field with the
 * current length to two decimals and shows the panel. OK sets the new length and redraws the key;
 * both OK and Cancel end in Close, which drops the references and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 调整动作片段时间长度的窗口：输入秒数，确定后改变片段长度并重画它的按键
/// </summary>
public class CharacterAnimationClipPropertiesEditWindow : MonoBehaviour
{
    [SerializeField]
    private InputField lengthField;
    [SerializeField]
    private Button ok;
    [SerializeField]
    private Button cancel;
    private TimelineGUI_Character_Chanel.ChanelClip_MotionClip clip;
    private TimelineGUI_Character_ChannelKey_CharMotion key;

    private void Awake()
    {
        ok.onClick.AddListener(Apply);
        cancel.onClick.AddListener(Close);
    }

    public void SetOn(TimelineGUI_Character_Chanel.ChanelClip_MotionClip reference, TimelineGUI_Character_ChannelKey_CharMotion tlgui)
    {
        clip = reference;
        key = tlgui;
        lengthField.text = reference.Length.ToString("F");
        gameObject.SetActive(true);
    }

    private void Apply()
    {
        // Text that does not parse, zero and negative lengths are ignored, and the panel simply
        // closes.
        if (float.TryParse(lengthField.text, out float length) && length > 0)
        {
            clip.SetLength(length);
            key.Redraw();
        }
        Close();
    }

    private void Close()
    {
        clip = null;
        key = null;
        gameObject.SetActive(false);
    }
}
