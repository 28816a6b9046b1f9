/*
 * Turns a TextMeshPro text and a custom input field into an editable canvas item whose data lives
 * in a VisionText, and sends edits to VisionApp.History as begin/end record pairs. Awake adds each
 * instance to a static list and OnDestroy removes it, so other code can ask whether any text is
 * being edited. Setters raise dirty flags instead of applying style at once. Update then consumes
 * those flags: it flushes data, refreshes submesh materials, redraws the shadow underlay and
 * resizes the box. Size changes keep a fixed 0.02 margin on the RectTransform and move the
 * anchored position to make up for growth.
 */
using System.Collections;
using System.Collections.Generic;
using CalraRio.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;
using static Battlehub.Utils.Strong;

public class MonoVisionText : MonoVisionCanvasItem
{
    /// <summary>
    /// Filled lazily by txtComponent from the same GameObject when it is not assigned in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private TMP_Text _txtComponent;
    private TMP_InputFieldCustom _input;
    /// <summary>
    /// Set by SetMaterialDirty and cleared in Update, so any number of SetMat calls in one frame
    /// lead to one material refresh and resize.
    /// </summary>
    private bool m_isMaterialDirty;
    /// <summary>
    /// Replaced on every material refresh with each TMP_SubMeshUI found under this object.
    /// </summary>
    [SerializeField]
    private TMP_SubMeshUI[] submeshes;
    /// <summary>
    /// Set by SetShadowStyleDirty and consumed in DirtyCheckFontShadowStyle.
    /// </summary>
    private bool m_ShadowStyleChanged;

    /// <summary>
    /// Reported by Font; SetVisionText fills it from the data and falls back to "SourceHanSansCN"
    /// when the data has no name.
    /// </summary>
    private string m_FontName = string.Empty;
    /// <summary>
    /// Extra margin kept on sizeDelta beyond TextFieldSize.
    /// </summary>
    private readonly float fixedBounce = 0.02f;
    private static List<MonoVisionText> allcll = new List<MonoVisionText>();

    private string getFontName()
    {
        return m_FontName;
    }

    /// <summary>
    /// The name is stored even when the font is already applied; only a different TMP font asset
    /// reaches SetVisionFont.
    /// </summary>
    private void setFontName(string fontname)
    {
        m_FontName = fontname;
        VisionFont font = FontManager.GetVisionFont(fontname, true);
        if (txtComponent.font == (TMP_FontAsset)font) return;
        SetVisionFont(font);
    }

    /// <summary>
    /// Opens a value record for the font name. With createRecord false the caller must already hold
    /// an outer record open, and EndRecordFont must get the same flag so BeginRecord and EndRecord
    /// stay balanced.
    /// </summary>
    internal void BegainRecordFont(bool createRecord = true)
    {
        if (createRecord)
        {
            VisionApp.History.BeginRecord();
        }
        VisionApp.History.BeginRecordValue(this, Mono.Reflection.VisionItem.Property.Text.txtFontName);
    }

    internal void EndRecordFont(bool createRecord = true)
    {
        VisionApp.History.EndRecordValue(this, Mono.Reflection.VisionItem.Property.Text.txtFontName);
        if (createRecord)
        {
            VisionApp.History.EndRecord();
        }
    }

    /// <summary>
    /// Unlike the font pair, this pair opens no outer history record, so one must already be open.
    /// </summary>
    internal void BegainRecordFontSize()
    {
        VisionApp.History.BeginRecordValue(txtComponent, Mono.Reflection.VisionItem.Property.Text.txtFontSize);
    }

    internal void EndRecordFontSize()
    {
        VisionApp.History.EndRecordValue(txtComponent, Mono.Reflection.VisionItem.Property.Text.txtFontSize);
    }

    public string Font
    {
        get { return getFontName(); }
        set { setFontName(value); }
    }

    /// <summary>
    /// Toggles UNDERLAY_ON on every font material; the next Update applies the change through the
    /// material dirty flag.
    /// </summary>
    internal void SetShadowEffect(bool ison)
    {
        foreach (var mat in GetMaterials())
        {
            if (ison)
                mat.EnableKeyword("UNDERLAY_ON");
            else
                mat.DisableKeyword("UNDERLAY_ON");
        }
        SetMaterialDirty();
    }

    /// <summary>
    /// Unlike the font size pair, the color pair opens and closes its own outer record.
    /// </summary>
    internal void BeganRecordColor()
    {
        VisionApp.History.BeginRecord();
        VisionApp.History.BeginRecordValue(txtComponent, Mono.Reflection.VisionItem.Property.Text.txtColorField);
    }

    internal void EndRecordColor()
    {
        VisionApp.History.EndRecordValue(txtComponent, Mono.Reflection.VisionItem.Property.Text.txtColorField);
        VisionApp.History.EndRecord();
    }

    public static List<MonoVisionText> AllMonoText => allcll;

    /// <summary>
    /// True while the properties panel has a field in focus or any registered text has its input
    /// field focused.
    /// </summary>
    public static bool AnyTextEditing
    {
        get
        {
            if (TextPropertiesPanel.IsFieldEditing) return true;
            foreach (var item in allcll)
            {
                if (item.IsFieldEditing) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Leaves out the margin: a sizeDelta of (3.02, 1.02) reads as (3, 1), and setting (3, 1)
    /// writes back (3.02, 1.02).
    /// </summary>
    public Vector2 TextFieldSize
    {
        get { return Rect.sizeDelta - Vector2.one * fixedBounce; }
        set { Rect.sizeDelta = value + fixedBounce * Vector2.one; }
    }

    public bool IsFieldEditing => input && input.isFocused;

    /// <summary>
    /// Snapshot used as one history value. Each get builds a new object, and each set replaces Text
    /// with a freshly deserialized copy.
    /// </summary>
    public TimeLineData_txt TimeLineData
    {
        get
        {
            return new TimeLineData_txt()
            {
                Size = TextFieldSize,
                FontSize = txtComponent.fontSize,
                LocalScale = transform.localScale,
                Position = transform.position,
                Rotation = transform.rotation,
                TextJson = VisionHelper.ToJson(Text)
            };
        }
        set
        {
            if (lockSize)
            {
                Debug.Log("WRAMING : 尝试设置TIME LINE数据的时候,还锁定着数据");
            }
            txtComponent.fontSize = value.FontSize;
            TextFieldSize = value.Size;
            Text = VisionHelper.ToObject<VisionText>(value.TextJson);
            transform.position = value.Position;
            transform.rotation = value.Rotation;
            transform.localScale = value.LocalScale;
        }
    }

    internal TMP_Text txtComponent
    {
        get
        {
            if (!_txtComponent) _txtComponent = GetComponent<TMP_Text>();
            return _txtComponent;
        }
    }

    public VisionText Text { get; set; }

    private TMP_InputFieldCustom input
    {
        get
        {
            if (!_input) _input = GetComponent<TMP_InputFieldCustom>();
            return _input;
        }
    }

    protected override void Awake()
    {
        allcll.Add(this);
    }

    /// <summary>
    /// Applies pending material and shadow changes first. It then ends a size drag when pointer 0
    /// is released while lockSize is set, and refits the box to the text while the field has focus.
    /// </summary>
    void Update()
    {
        DirtyCheckFontMaterial();
        DirtyCheckFontShadowStyle();
        if (UserInputUtility.GetUp(0) && lockSize)
        {
            UnlockSizeAndCalculateSize();
        }
        if (input.isFocused)
        {
            AutoSizeAndFixAnchorPosition(1);
        }
    }

    void FixedUpdate()
    {
        // Editing ends when another item becomes the current selection; DisableInput also closes
        // the text history record that EnableInput opened.
        if (input && input.interactable && VisionApp.Editor.Data.CurrentSelect != this)
        {
            DisableInput();
        }
    }

    protected override void OnDestroy()
    {
        allcll.Remove(this);
        base.OnDestroy();
    }

    private void DirtyCheckFontMaterial()
    {
        // The flag is cleared before the work, so a SetMat call made during the refresh marks the
        // material dirty again for the next frame.
        if (!m_isMaterialDirty) return;
        m_isMaterialDirty = false;
        Flush();
        submeshes = GetComponentsInChildren<TMP_SubMeshUI>();
        foreach (var submesh in submeshes)
        {
            submesh.RefreshMaterial();
        }
        ManualFilterSize();
    }

    private void DirtyCheckFontShadowStyle()
    {
        // While TextPropertiesPanel.IsOn the redraw is postponed, and the flag stays set so it
        // runs once the panel closes.
        if (TextPropertiesPanel.IsOn) return;
        if (!m_ShadowStyleChanged) return;
        m_ShadowStyleChanged = false;
        // The underlay is rebuilt from the stored style, not from the material, so the data
        // decides what is shown.
        var details = underlayOnDetails.CreateFrom(Text.Style);
        RedrawShadowStyle(details);
    }

    internal void SetShadowStyleDirty()
    {
        m_ShadowStyleChanged = true;
    }

    public void ManualFilterSize()
    {
        AutoSizeAndFixAnchorPosition(0);
    }

    /// <summary>
    /// Width comes from Text.InputWidth and height from the TMP preferred height, and changes with
    /// a squared length under 1e-6 are ignored. Example: old (3, 1) and new (3, 1.2) give a delta
    /// of (0, 0.2). Scaled by 500 this becomes (0, 100), and flipped it becomes (0, -100), so the
    /// anchor moves down 100 as the box grows.
    /// </summary>
    private void AutoSizeAndFixAnchorPosition(int regin = 0)
    {
        TryPrintCaretScreenPosition();
        Vector2 oldSize = TextFieldSize;
        Vector2 newSize = new Vector2(Text.InputWidth, txtComponent.preferredHeight);
        if ((oldSize - newSize).sqrMagnitude > 1e-06f)
        {
            TextFieldSize = newSize;
            Vector2 delta = newSize - oldSize;
            delta *= 500f;
            delta.y *= -1f;
            Rect.anchoredPosition += delta;
        }
    }

    private void TryPrintCaretScreenPosition()
    {
        _ = input.caretPosition;
    }

    /// <summary>
    /// lockSize is cleared first, so later frames don't start the coroutine again; the coroutine
    /// ends with EndRecord, closing the record of the size drag.
    /// </summary>
    private void UnlockSizeAndCalculateSize()
    {
        lockSize = false;
        CoroutineHelper.PushCoroutine(HandleAfterOverSizeControlAfter());
    }

    /// <summary>
    /// Clamps the width to 0.02..12 and waits for the end of the frame so TMP's preferred height
    /// reflects the new width. It then offsets the anchor by half the size change times 1000.
    /// Example: old (4, 1) and new height 1.5 give an offset of (0, -0.5), which flipped and halved
    /// is (0, 0.25), so the anchor moves by (0, -250).
    /// </summary>
    private IEnumerator HandleAfterOverSizeControlAfter()
    {
        Vector2 oldSize = TextFieldSize;
        Vector2 oldAnchor = Rect.anchoredPosition;
        float width = Mathf.Clamp(TextFieldSize.x, 0.02f, 12f);
        Text.InputWidth = width;
        TextFieldSize = new Vector2(Text.InputWidth, txtComponent.preferredHeight);
        yield return new WaitForEndOfFrame();
        Vector2 newSize = new Vector2(width, txtComponent.preferredHeight);
        Vector2 offset = oldSize - newSize;
        offset.y *= -1f;
        offset *= 0.5f;
        Rect.anchoredPosition = oldAnchor - offset * 1000f;
        TextFieldSize = newSize;
        EndRecord();
    }

    /// <summary>
    /// Same steps without the frame wait, so the height is whatever TMP reports right now; reached
    /// from Flush through AdjustViewPortHeight.
    /// </summary>
    private void HandleAfterOverSizeControlAfterDirect()
    {
        Vector2 oldSize = TextFieldSize;
        Vector2 oldAnchor = Rect.anchoredPosition;
        float width = Mathf.Clamp(TextFieldSize.x, 0.02f, 12f);
        Text.InputWidth = width;
        TextFieldSize = new Vector2(Text.InputWidth, txtComponent.preferredHeight);
        Vector2 newSize = new Vector2(width, txtComponent.preferredHeight);
        Vector2 offset = oldSize - newSize;
        offset.y *= -1f;
        offset *= 0.5f;
        Rect.anchoredPosition = oldAnchor - offset * 1000f;
        TextFieldSize = newSize;
    }

    /// <summary>
    /// Writes live state back into Text: it resizes the box first, then reads the text content,
    /// sibling order and transform location.
    /// </summary>
    public override void Flush()
    {
        AdjustViewPortHeight();
        Text.ReadFrom(input.textComponent);
        Text.HierarchyIndex = transform.GetSiblingIndex();
        Text.location.ReadFromTransform(transform);
    }

    /// <summary>
    /// Loads data into the component: it sets local z to 0, fills the input, resolves the font
    /// name, deploys the style onto the TMP text and moves the object last among its siblings. The
    /// shadow is redrawn on the next Update, and Redisplay applies text and size again after the
    /// frame.
    /// </summary>
    internal void SetVisionText(VisionText txt, bool SyncLocation = false)
    {
        Vector3 localPos = transform.localPosition;
        localPos.z = 0f;
        transform.localPosition = localPos;
        input.text = txt.TagText;
        m_FontName = txt.Font?.FontName;
        if (string.IsNullOrEmpty(m_FontName))
        {
            m_FontName = "SourceHanSansCN";
        }
        txt.Deploy(input.textComponent);
        Text = txt;
        transform.SetAsLastSibling();
        if (SyncLocation)
        {
            com.unity.localize.ClassesHelperForLocalize.FromData(transform, txt.location);
        }
        SetShadowStyleDirty();
        // The object name carries the sibling index and the group index of the data.
        name = $"Text{transform.GetSiblingIndex()} BY {txt.GroupIndex}";
        DisplayAsync();
    }

    private void DisplayAsync()
    {
        CoroutineHelper.PushCoroutine(Redisplay());
    }

    /// <summary>
    /// Writes the same string to both the plain and tagged text, then resizes immediately.
    /// </summary>
    public void SetText(string txt)
    {
        Text.PlainText = Text.TagText = txt;
        input.text = txt;
        AutoSizeAndFixAnchorPosition(0);
    }

    /// <summary>
    /// Opens a history record for the input text, which DisableInput closes. Caret and selection
    /// get a contrasting color, with the selection at 0.75 alpha.
    /// </summary>
    internal void EnableInput()
    {
        CreateTextRecord();
        Color color = GetReverseColor(txtComponent.color);
        input.caretColor = color;
        color.a = 0.75f;
        input.selectionColor = color;
        input.interactable = true;
        input.ActivateInputField();
        TextPropertiesPanelFloatHub.instance?.Enable(this);
    }

    /// <summary>
    /// Dark colors (value below 0.3) give white, and pale bright ones (saturation below 0.3, value
    /// above 0.7) give black. Any other color gives the opposite hue at saturation 0.97 and full
    /// value; hue 0.8, for example, becomes 0.3.
    /// </summary>
    private Color GetReverseColor(Color color)
    {
        Color.RGBToHSV(color, out float h, out float s, out float v);
        if (v < 0.3f) return Color.white;
        if (s < 0.3f && v > 0.7f) return Color.black;
        h = (h + 0.5f) % 1f;
        return Color.HSVToRGB(h, 0.97f, 1f);
    }

    internal void DisableInput()
    {
        input.interactable = false;
        input.DeactivateInputField(false);
        TextPropertiesPanelFloatHub.instance?.Disable();
        SealTextRecord();
    }

    private void CreateTextRecord()
    {
        VisionApp.History.BeginRecord();
        VisionApp.History.BeginRecordValue(input, Mono.Reflection.VisionItem.Property.Text.InputFieldTextProperty);
    }

    private void SealTextRecord()
    {
        VisionApp.History.EndRecordValue(input, Mono.Reflection.VisionItem.Property.Text.InputFieldTextProperty);
        VisionApp.History.EndRecord();
    }

    /// <summary>
    /// Waits for the frame end, sets plain text, size and font size, then deploys the full style on
    /// top 0.1 seconds later.
    /// </summary>
    private IEnumerator Redisplay()
    {
        yield return new WaitForEndOfFrame();
        txtComponent.text = Text.PlainText;
        TextFieldSize = new Vector2(Text.InputWidth, txtComponent.preferredHeight);
        txtComponent.fontSize = Text.Font.FontSize;
        CoroutineHelper.DoInLater(() => Text.Deploy(txtComponent), 0.1f);
    }

    internal void AdjustViewPortHeight()
    {
        HandleAfterOverSizeControlAfterDirect();
    }

    private Material[] GetMaterials()
    {
        var list = new List<Material>();
        list.AddRange(txtComponent.fontMaterials);
        return list.ToArray();
    }

    private Material GetMaterial()
    {
        return txtComponent.fontMaterial;
    }

    /// <summary>
    /// Sets the value only on materials whose shader has the property and logs each attempt; the
    /// refresh follows through the dirty flag.
    /// </summary>
    internal void SetMat(string v, float arg0)
    {
        foreach (var mat in GetMaterials())
        {
            Debug.Log($"Set {v},{arg0} in {mat.shader.name}");
            if (mat.HasProperty(v))
            {
                mat.SetFloat(v, arg0);
            }
        }
        SetMaterialDirty();
    }

    internal void SetMat(string v, Color color)
    {
        foreach (var mat in GetMaterials())
        {
            if (mat.HasProperty(v))
            {
                mat.SetColor(v, color);
            }
        }
        SetMaterialDirty();
    }

    public void SetMaterialDirty()
    {
        m_isMaterialDirty = true;
    }

    public override VirtualTransform GetObservationPoint()
    {
        return transform.GetComponentInParent<MonoVisionCanvas>().GetObservationPoint();
    }

    [System.Obsolete("", true)]
    internal void SetFontName(string fontName)
    {
        VisionFont font = FontManager.GetVisionFont(fontName, true);
        if (txtComponent.font == (TMP_FontAsset)font) return;
        BeganRecord();
        SetVisionFont(font);
        EndRecord();
    }

    /// <summary>
    /// Reads the underlay from the current shared material before the font asset is swapped, then
    /// writes it onto the new font's materials, so the shadow is kept across the change.
    /// </summary>
    private void SetVisionFont(VisionFont newfont)
    {
        var shadow = RecordShadowStyle();
        TMP_FontAsset fontAsset = newfont.TMPFont;
        txtComponent.font = fontAsset;
        RedrawShadowStyle(shadow);
        SetMaterialDirty();
    }

    private void RedrawShadowStyle(underlayOnDetails item)
    {
        SetMat("_UnderlayDilate", item.size);
        SetMat("_UnderlayColor", item.color);
        SetMat("_UnderlayOffsetX", item.x);
        SetMat("_UnderlayOffsetY", item.y);
        SetMat("_UnderlaySoftness", item.soft);
        SetShadowEffect(item.containsKey);
    }

    private underlayOnDetails RecordShadowStyle()
    {
        Material mat = txtComponent.fontSharedMaterial;
        return new underlayOnDetails()
        {
            containsKey = mat.IsKeywordEnabled("UNDERLAY_ON"),
            size = mat.GetFloat("_UnderlayDilate"),
            color = mat.GetColor("_UnderlayColor"),
            x = mat.GetFloat("_UnderlayOffsetX"),
            y = mat.GetFloat("_UnderlayOffsetY"),
            soft = mat.GetFloat("_UnderlaySoftness")
        };
    }

    /// <summary>
    /// Closes the TimeLineData value and the outer record; pairs with BeginRecord or BeganRecord.
    /// </summary>
    internal override void EndRecord()
    {
        CreateEndRecordPoint();
        VisionApp.History.EndRecord();
    }

    internal void CreateEndRecordPoint()
    {
        // Records the whole TimeLineData property, so undo restores size, font size, transform and
        // text together.
        VisionApp.History.EndRecordValue(this, PropertyInfo((MonoVisionText mvt) => mvt.TimeLineData, null));
    }

    internal override void BeginRecord()
    {
        BeganRecord();
    }

    internal void BeganRecord()
    {
        VisionApp.History.BeginRecord();
        CreateRecordPoint();
    }

    /// <summary>
    /// This pair opens and closes its own outer record around any TMP component property passed in.
    /// </summary>
    public void BeginRecordTxtComponent(System.Reflection.PropertyInfo property)
    {
        VisionApp.History.BeginRecord();
        VisionApp.History.BeginRecordValue(txtComponent, property);
    }

    public void EndRecordTxtComponent(System.Reflection.PropertyInfo property)
    {
        VisionApp.History.EndRecordValue(txtComponent, property);
        VisionApp.History.EndRecord();
    }

    internal void CreateRecordPoint()
    {
        VisionApp.History.BeginRecordValue(this, PropertyInfo((MonoVisionText mvt) => mvt.TimeLineData, null));
    }

    /// <summary>
    /// The copy gets its own instance of the font material and a serialized copy of Text with a new
    /// uid prefixed "text_".
    /// </summary>
    public override MonoVisionItem Clone()
    {
        MonoVisionText mvt = Instantiate(this, transform.parent);
        mvt.txtComponent.fontMaterial = Instantiate(txtComponent.fontMaterial);
        mvt.Text = SerializeHelper.SerializeClone<VisionText>(Text);
        mvt.Text.GenerateUid("text_");
        return mvt;
    }

    public override MaskableGraphic GetGraphic()
    {
        return txtComponent;
    }

    public override string GetUid()
    {
        return Text.uid;
    }

    /// <summary>
    /// Underlay settings taken from a material or a style; containsKey mirrors the UNDERLAY_ON
    /// keyword.
    /// </summary>
    private struct underlayOnDetails
    {
        public bool containsKey;
        public float x;
        public float y;
        public float size;
        public float soft;
        public Color color;

        /// <summary>
        /// Dilate is ColorSize minus 1, so a ColorSize of 1 gives no dilation.
        /// </summary>
        public static underlayOnDetails CreateFrom(VisionTextStyle style)
        {
            return new underlayOnDetails()
            {
                color = style.ShadowColor,
                containsKey = style.HasShadow,
                size = style.ColorSize - 1f,
                soft = style.Softness,
                x = style.ColorOffset.x,
                y = style.ColorOffset.y
            };
        }
    }
}
