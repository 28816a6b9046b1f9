/*
 * Tints the MaskableGraphic on the same object with one of four colors from a serialized
 * ColorBlock, chosen by the button state passed to Handler.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(MaskableGraphic))]
public class ButtonColor : IButtonStateHandle
{
    /// <summary>
    /// Hides an inherited member of the same name. It stays null until the first Handler call fills
    /// it.
    /// </summary>
    new MaskableGraphic graphic;

    [SerializeField]
    ColorBlock color = new ColorBlock()
    {
        normalColor = new Color(0.7411765f, 0.7411765f, 0.7411765f, 1),
        highlightedColor = new Color(0.88235295f, 0.88235295f, 0.88235295f, 1),
        pressedColor = new Color(1, 1, 1, 1),
        disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5f),
    };

    public Color NormalColor { get { return color.normalColor; } set { color.normalColor = value; } }

    public override void Handler(ButtonStates states)
    {
        // The lookup is lazy, so Handler works even if it is called before any other setup;
        // RequireComponent keeps the graphic present.
        if (!graphic)
        { graphic = GetComponent<MaskableGraphic>(); }

        switch (states)
        {
            case ButtonStates.Normal:
                graphic.color = color.normalColor;
                break;
            case ButtonStates.HightLighted:
                graphic.color = color.highlightedColor;
                break;
            case ButtonStates.Pressed:
                graphic.color = color.pressedColor;
                break;
            case ButtonStates.Disabled:
                graphic.color = color.disabledColor;
                break;
            // A state outside the four known ones logs the object's name and leaves the current
            // color unchanged.
            default:
                Debug.LogWarning($"{states} Has error on:{name}");
                break;
        }
    }
}
