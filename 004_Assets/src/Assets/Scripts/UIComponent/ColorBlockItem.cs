/*
 * Pooled swatch button for the color history: Prepare and Recycle show and hide it for reuse,
 * SetColor tints its image, and a click hands that image to the color picker's ApplyImageColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorBlockItem : MonoBehaviour, IRecyclable
{
    public Button btn;
    void Start()
    {
        btn.onClick.AddListener(SetColorPickerColor);
    }

    void SetColorPickerColor()
    {
        Evravel.ColorPicker.I.ApplyImageColor(btn.image);
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }

    internal void SetColor(Color color)
    {
        btn.image.color = color;
    }
}
