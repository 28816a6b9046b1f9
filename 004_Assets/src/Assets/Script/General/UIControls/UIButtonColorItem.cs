/*
 * A secondary graphic that follows a UIButton's state. The button calls SetState, which takes the
 * colour for that state from this item's own Properties. It then cross-fades the Graphic that the
 * subclass supplies. Start resets that Graphic's colour to white, so the fade tint alone decides
 * the colour shown.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UIButtonColorItem : MonoBehaviour {
    [SerializeField]
    internal UIButton.CrossFadeColorProperties Properties = new UIButton.CrossFadeColorProperties(0.15f);

    protected abstract Graphic m_Graphic { get; }



    private void Start()
    {
        if (m_Graphic)
        {
            m_Graphic.color = UnityEngine.Color.white;
        }
    }


    public void SetState(UIButtonState state)
    {
        Color _color = Color.white;
        switch (state)
        {
            case UIButtonState.Normal:
                _color = Properties.NormalColor;
                break;
            case UIButtonState.Hovered:
                _color = Properties.HoverColor;
                break;
            case UIButtonState.Disabled:
                _color = Properties.DisableColor;
                break;
        }
        // Unlike UIButton, there is no null-conditional here, so the subclass must always return a
        // Graphic.
        m_Graphic.CrossFadeColor(_color, Properties.FadeDuration, Properties.FadeIgnoreTimeScale, Properties.FadeUseAlpha);
    }
}
