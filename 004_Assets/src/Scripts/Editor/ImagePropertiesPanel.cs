/*
 * Inspector panel that shows and edits the rectangle, rotation, color and alpha of the editor's
 * currently selected MonoVisionImage. Start wires each number box and button to a handler, then
 * fills the boxes from the selection, and the fill repeats whenever the panel's visibility
 * changes. Each handler rereads the current selection and does nothing when it is not an image, so
 * the panel keeps no copy of its target. Size boxes show sizeDelta multiplied by 1000 and every
 * size write divides by 1000, so the fields and the rectangle stay on that fixed scale.
 */
using Vision.Module;
using UnityEngine.UI;
using UnityEngine;

public class ImagePropertiesPanel :EditorPanel<ImagePropertiesPanel>
{
    public NumberBox PositionX;
    public NumberBox PositionY;
    public NumberBox SizeX;
    public NumberBox SizeY;
    public NumberBox Alpha;
    public NumberBox EulerAngleZ;
    public ColorItem Color;
    public Button ResetRotation;

    [SerializeField]Button setNativeSize;
    [SerializeField]Button setScaleSize;

    public Button HorizonFlip;
    public Button VerticalFilp;
    public Button ChoseFileInstead;
    public ColorItem OutlineColor;
    public NumberBox OutlineSize;


    Vector2 position;
    Vector2 size;
    Color color;

    public static ImagePropertiesPanel I=> instance;

    /// <summary>
    /// Resolves the selection on every access; the cast yields null when the selected item is not a
    /// MonoVisionImage, and SetAble then reads false through Unity's object-to-bool conversion.
    /// </summary>
    MonoVisionImage mvi => VisionApp.Editor.Data.CurrentSelect as MonoVisionImage;
    bool SetAble => mvi;
    RawImage IMG => mvi?.RawImage;
    RectTransform IRECT => mvi?.Rect;
    protected virtual void Start()
    {
        SubscribeEvent();
        SyncPanel();
    }

    void SubscribeEvent()
    {
        PositionX.OnValueChanged.AddListener(value => ChanglePositionX(value));
        PositionY.OnValueChanged.AddListener(value => ApplyChangedPositionY(value));

        SizeX.OnValueChanged.AddListener(sizex => ApplyChangedSizeWidth(sizex));
        SizeY.OnValueChanged.AddListener(sizex => ApplyChangedSizeHeight(sizex));

        Alpha.OnValueChanged.AddListener(alpha => ApplyChangedAlpha(alpha));
        EulerAngleZ.OnValueChanged.AddListener(az => ApplyChangedAngleZ(az));

        Color.OnValueChanged.AddListener(new UnityEngine.Events.UnityAction<Color>(c => ApplyChangedColor(c)));


        setNativeSize.onClick.AddListener(_SetNativeSize);
        setScaleSize.onClick.AddListener(_SetScaleSize);

        HorizonFlip.onClick.AddListener(_HorizonFlip);
        VerticalFilp.onClick.AddListener(_VerticalFilp);
        ChoseFileInstead.onClick.AddListener(_ChoseImageFileInstead);
        ResetRotation.onClick.AddListener(_ResetRotationValue);

        OnVisibleChanged.AddListener(b => SyncPanel());
    }
    void UnSubscribeEvent()
    {
        PositionX.OnValueChanged.RemoveAllListeners();
        PositionY.OnValueChanged.RemoveAllListeners();

        SizeX.OnValueChanged.RemoveAllListeners();
        SizeY.OnValueChanged.RemoveAllListeners();

        Alpha.OnValueChanged.RemoveAllListeners();
        EulerAngleZ.OnValueChanged.RemoveAllListeners();
        Color.OnValueChanged.RemoveAllListeners();

        setNativeSize.onClick.RemoveListener(_SetNativeSize);
        setScaleSize.onClick.RemoveListener(_SetScaleSize);

        HorizonFlip.onClick.RemoveListener(_HorizonFlip);
        VerticalFilp.onClick.RemoveListener(_VerticalFilp);
        ChoseFileInstead.onClick.RemoveListener(_ChoseImageFileInstead);

        OnVisibleChanged.RemoveListener(b => SyncPanel());
    }
    void SyncPanel()
    {
        // With no image selected the boxes keep whatever values they showed before.
        if (SetAble)
        {
            PositionX.SetValue(IRECT.anchoredPosition.x);
            PositionY.SetValue(IRECT.anchoredPosition.y);

            // Displayed size is sizeDelta times 1000, so a sizeDelta of 0.25 by 0.5 shows as 250
            // and 500.
            SizeX.SetValue(IRECT.sizeDelta.x * 1000);
            SizeY.SetValue(IRECT.sizeDelta.y * 1000);

            Alpha.SetValue(IMG.color.a);
            EulerAngleZ.SetValue(IRECT.localEulerAngles.z);
            Color.Color = IMG.color;
        }
    }

    void _SetScaleSize()
    {
        if (SetAble)
        {
            var texture = mvi.RawImage.texture;
            if (texture == null) return;
            var delta = IRECT.sizeDelta;
            var final = new Vector2(texture.width, texture.height);
            // Keeps the rectangle's diagonal length but takes the texture's aspect ratio:
            // sizeDelta (0.3, 0.4) has magnitude 0.5, so a 100 by 100 texture gives about (0.354,
            // 0.354).
            IRECT.sizeDelta = final.normalized * delta.magnitude;
        }
    }
    void _SetNativeSize()
    {
        if (SetAble)
        {
            mvi.RawImage.SetNativeSize();
            // SetNativeSize sets sizeDelta to the texture's pixel size; dividing by 1000 puts it
            // on the panel's scale, so a 512-pixel-wide texture shows 512 in the width box.
            mvi.Rect.sizeDelta /= 1000;
        }
    }

    void _ResetRotationValue()
    {
        // The rotation is applied to the rectangle first, then the box is set to 0 so the display
        // matches it.
        ApplyChangedAngleZ(0);
        EulerAngleZ.SetValue(0);
    }
    void ApplyChangedAlpha(float alpha)
    {
        if (IMG)
        {
            var c = IMG.color;
            c.a = alpha;
            // Alpha goes through ApplyChangedColor, so the other channels of the current color are
            // kept and both paths write the image color the same way.
            ApplyChangedColor(c);
        }
    }

    void ApplyChangedColor(Color c)
    {
        if (SetAble)
        {
            IMG.color = c;
        }
    }
    void ApplyChangedAngleZ(float az)
    {
        if (SetAble)
        {
            var euler = IRECT.localEulerAngles;
            euler.z = az;
            IRECT.localEulerAngles = euler;
        }
    }

    void ApplyChangedSizeHeight(float sizex)
    {
        if (SetAble)
        {
            // Scaling up, replacing one axis and scaling back leaves the width unchanged and
            // stores the typed height divided by 1000.
            var delta = IRECT.sizeDelta * 1000;
            delta.y = sizex;
            IRECT.sizeDelta = (delta) / 1000;
        }
    }

    void ApplyChangedSizeWidth(float sizex)
    {
        if (SetAble)
        {
            var delta = IRECT.sizeDelta * 1000;
            delta.x = sizex;
            IRECT.sizeDelta = delta/1000;
        }
    }
    void ApplyChangedPositionY(float value)
    {
        if (SetAble)
        {
            Vector2 pos = IRECT.anchoredPosition;
            pos.y = value;
            IRECT.anchoredPosition = pos;
        }
    }

    void ChanglePositionX(float value)
    {
        if (SetAble)
        {
            Vector2 pos = IRECT.anchoredPosition;
            pos.x = value;
            IRECT.anchoredPosition = pos;
        }
    }


    void _ChoseImageFileInstead()
    {
        if (mvi)
        {
            // Flush runs on the current object before ImportAndBuildSetImage is handed that same
            // object to receive its new image.
            mvi.Flush();
            VisionApp.Editor.ImportAndBuildSetImage(mvi);
        }
    }

    void _VerticalFilp()
    {
        mvi?.SetVerticalFlip();
    }

    void _HorizonFlip()
    {
        mvi?.SetHorizonFlip();
    }
}
