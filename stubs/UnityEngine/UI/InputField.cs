// Stands in for Unity UI's InputField and Dropdown (UnityEngine.UI). Data whose events fire: setting text notifies
// onValueChanged, focus comes from selection/ActivateInputField (at once, rather than on the next frame as in Unity),
// typing is read from the Input stand-in while focused (Input.inputString with '\b' and '\n', plus Escape/Delete/arrow
// keys), Return submits a single-line field. A dropdown's Show() clones its template with one toggle per option.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Text, caret and selection editing shared by InputField and TMPro.TMP_InputField.</summary>
    internal sealed class TextEditBuffer
    {
        internal int anchor, focus;
        internal int SelMin => Math.Min(anchor, focus);
        internal int SelMax => Math.Max(anchor, focus);
        internal bool HasSelection => anchor != focus;

        internal void Clamp(int length) { anchor = Mathf.Clamp(anchor, 0, length); focus = Mathf.Clamp(focus, 0, length); }

        internal string DeleteSelection(string text)
        {
            Clamp(text.Length);
            if (!HasSelection) return text;
            int min = SelMin;
            text = text.Remove(min, SelMax - min);
            anchor = focus = min;
            return text;
        }

        /// <summary>Applies this frame's keys to text. Returns 1 on Return (submit), -1 on Escape (cancel), 0 otherwise.</summary>
        internal int ProcessKeys(ref string text, bool multiLineNewline, bool readOnly, Func<string, int, char, char> validate, int characterLimit)
        {
            if (Input.GetKeyDown(KeyCode.Escape)) return -1;
            Clamp(text.Length);
            // Arrow, Home and End keys only move the caret or collapse a selection in this stub,
            // and there is no Up/Down handling and no Ctrl word or clipboard shortcut; Unity also
            // extends the selection when Shift is held and handles Up/Down and Ctrl+A/C/V/X.
            if (Input.GetKeyDown(KeyCode.LeftArrow)) { if (HasSelection) anchor = focus = SelMin; else anchor = focus = Math.Max(0, focus - 1); }
            if (Input.GetKeyDown(KeyCode.RightArrow)) { if (HasSelection) anchor = focus = SelMax; else anchor = focus = Math.Min(text.Length, focus + 1); }
            if (Input.GetKeyDown(KeyCode.Home)) anchor = focus = 0;
            if (Input.GetKeyDown(KeyCode.End)) anchor = focus = text.Length;
            if (!readOnly && Input.GetKeyDown(KeyCode.Delete))
            {
                if (HasSelection) text = DeleteSelection(text);
                else if (focus < text.Length) text = text.Remove(focus, 1);
            }
            foreach (char c in Input.inputString ?? "")
            {
                if (c == '\n' || c == '\r')
                {
                    if (!multiLineNewline) return 1;
                    if (readOnly) continue;
                }
                if (readOnly) continue;
                if (c == '\b')
                {
                    if (HasSelection) text = DeleteSelection(text);
                    else if (focus > 0) { text = text.Remove(focus - 1, 1); anchor = focus = focus - 1; }
                    continue;
                }
                char ch = c == '\r' ? '\n' : c;
                if (char.IsControl(ch) && ch != '\n' && ch != '\t') continue;
                string without = DeleteSelection(text);
                if (characterLimit > 0 && without.Length >= characterLimit) { text = without; continue; }
                ch = validate(without, focus, ch);
                text = without;
                if (ch == 0) continue;
                text = text.Insert(focus, ch.ToString());
                anchor = focus = focus + 1;
            }
            return 0;
        }

        const string kEmailSpecialCharacters = "!#$%&'*+-/=?^_`{|}~";

        /// <summary>Unity's InputField.Validate rules for the built-in character validations.</summary>
        internal static char Validate(InputField.CharacterValidation validation, string text, int pos, char ch, int caret, int selectCaret)
        {
            const InputField.CharacterValidation None = InputField.CharacterValidation.None, Integer = InputField.CharacterValidation.Integer,
                Decimal = InputField.CharacterValidation.Decimal, Alphanumeric = InputField.CharacterValidation.Alphanumeric,
                Name = InputField.CharacterValidation.Name, EmailAddress = InputField.CharacterValidation.EmailAddress;
            if (validation == None) return ch;
            if (validation == Integer || validation == Decimal)
            {
                bool cursorBeforeDash = pos == 0 && text.Length > 0 && text[0] == '-';
                bool dashInSelection = text.Length > 0 && text[0] == '-' && ((caret == 0 && selectCaret > 0) || (selectCaret == 0 && caret > 0));
                bool selectionAtStart = caret == 0 || selectCaret == 0;
                if (!cursorBeforeDash || dashInSelection)
                {
                    if (ch >= '0' && ch <= '9') return ch;
                    if (ch == '-' && (pos == 0 || selectionAtStart)) return ch;
                    if ((ch == '.' || ch == ',') && validation == Decimal && text.IndexOfAny(new[] { '.', ',' }) == -1) return ch;
                }
            }
            else if (validation == Alphanumeric)
            {
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
            }
            else if (validation == Name)
            {
                char lastChar = text.Length > 0 ? text[Mathf.Clamp(pos - 1, 0, text.Length - 1)] : ' ';
                if (char.IsLetter(ch))
                {
                    if (char.IsLower(ch) && (pos == 0 || lastChar == ' ')) return char.ToUpper(ch);
                    if (char.IsUpper(ch) && pos > 0 && lastChar != ' ' && lastChar != '\'') return char.ToLower(ch);
                    return ch;
                }
                if (ch == '\'' && lastChar != ' ' && lastChar != '\'' && !text.Contains("'")) return ch;
                if (ch == ' ' && pos != 0 && lastChar != ' ' && lastChar != '\'') return ch;
            }
            else if (validation == EmailAddress)
            {
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
                if (ch == '@' && text.IndexOf('@') == -1) return ch;
                if (kEmailSpecialCharacters.IndexOf(ch) != -1) return ch;
                if (ch == '.')
                {
                    char lastChar = text.Length > 0 ? text[Mathf.Clamp(pos - 1, 0, text.Length - 1)] : ' ';
                    char nextChar = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : '\n';
                    if (lastChar != '.' && nextChar != '.') return ch;
                }
            }
            return (char)0;
        }
    }

    public class InputField : Selectable, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler, ICanvasElement, ILayoutElement
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] InputType m_InputType = InputType.Standard;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnDidEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] OnValidateInput m_OnValidateInput;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] bool m_ReadOnly;

        readonly TextEditBuffer m_Edit = new TextEditBuffer();
        protected bool m_AllowInput;
        protected string m_OriginalText = "";
        bool m_WasCanceled;

        protected InputField() { }

        /// <summary>
        /// Only stored in this stub, since no on-screen keyboard is ever opened; Unity reads it
        /// when it opens the touch-screen keyboard on mobile platforms.
        /// </summary>
        public bool shouldHideMobileInput { get; set; }
        public bool shouldActivateOnSelect { get; set; } = true;
        public string text { get => m_Text; set => SetText(value); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        protected void SetText(string value, bool sendCallback = true)
        {
            if (text == value) return;
            if (value == null) value = "";
            value = value.Replace("\0", string.Empty);
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (onValidateInput != null || characterValidation != CharacterValidation.None)
            {
                m_Text = "";
                m_Edit.anchor = m_Edit.focus = value.Length;
                int charactersToCheck = characterLimit > 0 ? Math.Min(characterLimit, value.Length) : value.Length;
                for (int i = 0; i < charactersToCheck; ++i)
                {
                    char c = ValidateChar(m_Text, m_Text.Length, value[i]);
                    if (c != 0) m_Text += c;
                }
            }
            else m_Text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
            m_Edit.Clamp(m_Text.Length);
            if (sendCallback) SendOnValueChanged();
            UpdateLabel();
        }

        char ValidateChar(string t, int pos, char ch) =>
            onValidateInput != null ? onValidateInput(t, pos, ch) : Validate(t, pos, ch);

        protected char Validate(string text, int pos, char ch) =>
            !enabled ? ch : TextEditBuffer.Validate(characterValidation, text, pos, ch, m_Edit.anchor, m_Edit.focus);

        public bool isFocused => m_AllowInput;
        public float caretBlinkRate { get; set; } = 0.85f;
        public int caretWidth { get; set; } = 1;
        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public Color caretColor { get => customCaretColor ? m_CaretColor : textComponent != null ? textComponent.color : Color.black; set { m_CaretColor = value; } }
        Color m_CaretColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        public bool customCaretColor { get; set; }
        public Color selectionColor { get; set; } = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        public SubmitEvent onEndEdit { get => m_OnDidEndEdit; set => m_OnDidEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        [Obsolete("onValueChange has been renamed to onValueChanged")] public OnChangeEvent onValueChange { get => onValueChanged; set => onValueChanged = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); UpdateLabel(); } }
        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; EnforceContentType(); } }
        public LineType lineType { get => m_LineType; set { m_LineType = value; SetToCustomIfContentTypeIsNot(ContentType.Standard, ContentType.Autocorrected); } }
        public InputType inputType { get => m_InputType; set { m_InputType = value; SetToCustom(); } }
        public CharacterValidation characterValidation { get => m_CharacterValidation; set { m_CharacterValidation = value; SetToCustom(); } }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool multiLine => m_LineType == LineType.MultiLineNewline || lineType == LineType.MultiLineSubmit;
        public char asteriskChar { get => m_AsteriskChar; set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool wasCanceled => m_WasCanceled;

        public int caretPosition { get => m_Edit.focus; set { selectionAnchorPosition = value; selectionFocusPosition = value; } }
        public int selectionAnchorPosition { get => m_Edit.anchor; set { m_Edit.anchor = value; m_Edit.Clamp(text.Length); } }
        public int selectionFocusPosition { get => m_Edit.focus; set { m_Edit.focus = value; m_Edit.Clamp(text.Length); } }
        protected int caretPositionInternal { get => m_Edit.anchor; set => m_Edit.anchor = value; }
        protected int caretSelectPositionInternal { get => m_Edit.focus; set => m_Edit.focus = value; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null) m_Text = string.Empty;
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public void MoveTextEnd(bool shift) { if (shift) m_Edit.focus = text.Length; else m_Edit.anchor = m_Edit.focus = text.Length; }
        public void MoveTextStart(bool shift) { if (shift) m_Edit.focus = 0; else m_Edit.anchor = m_Edit.focus = 0; }
        protected void SelectAll() { m_Edit.anchor = 0; m_Edit.focus = text.Length; }

        bool MayDrag(PointerEventData eventData) => IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left && m_TextComponent != null;

        /// <summary>
        /// The drag handlers do nothing in this stub, so dragging never changes the selection;
        /// Unity moves the selection focus to the character under the pointer while dragging.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            bool hadFocusBefore = m_AllowInput;
            base.OnPointerDown(eventData);
            // Without glyph positions the caret goes to the end of the text on a click into a focused field.
            if (hadFocusBefore) m_Edit.anchor = m_Edit.focus = text.Length;
            UpdateLabel();
            eventData.Use();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!isFocused) return;
            string t = m_Text;
            int r = m_Edit.ProcessKeys(ref t, m_LineType == LineType.MultiLineNewline, m_ReadOnly, ValidateChar, characterLimit);
            if (t != m_Text) { m_Text = t; SendOnValueChanged(); UpdateLabel(); }
            if (r == -1) m_WasCanceled = true;
            if (r == 1) SendOnSubmit();
            if (r != 0) DeactivateInputField();
            eventData.Use();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) ActivateInputField();
        }

        protected void SendOnValueChanged() => onValueChanged?.Invoke(text);
        protected void SendOnSubmit() => onSubmit?.Invoke(m_Text);
        protected void SendOnEndEdit() => onEndEdit?.Invoke(m_Text);

        /// <summary>Shows the text (masked for passwords) in textComponent and the placeholder when empty.</summary>
        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = inputType == InputType.Password ? new string(asteriskChar, text.Length) : text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(text);
        }
        public void ForceLabelUpdate() => UpdateLabel();

        public void ActivateInputField()
        {
            if (m_TextComponent == null || !IsActive() || !IsInteractable() || m_AllowInput) return;
            // Unity selects the field first; its OnSelect comes back here and focuses it.
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            if (m_AllowInput) return;
            m_AllowInput = true;
            m_OriginalText = text;
            m_WasCanceled = false;
            SelectAll();
            UpdateLabel();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            if (shouldActivateOnSelect) ActivateInputField();
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            if (m_TextComponent != null && IsInteractable())
            {
                if (m_WasCanceled) text = m_OriginalText;
                SendOnEndEdit();
                m_Edit.anchor = m_Edit.focus = 0;
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        /// <summary>
        /// Rebuild does nothing in this stub, so no caret or selection highlight is ever drawn, and
        /// caretBlinkRate, caretWidth, caretColor and selectionColor are only stored; Unity builds
        /// the caret and selection mesh here each frame.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        void EnforceContentType()
        {
            switch (contentType)
            {
                case ContentType.Standard: m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.Autocorrected: m_InputType = InputType.AutoCorrect; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.IntegerNumber: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Integer; break;
                case ContentType.DecimalNumber: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Decimal; break;
                case ContentType.Alphanumeric: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Alphanumeric; break;
                case ContentType.Name: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Name; break;
                case ContentType.EmailAddress: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.EmailAddress; break;
                case ContentType.Password: m_LineType = LineType.SingleLine; m_InputType = InputType.Password; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.Pin: m_LineType = LineType.SingleLine; m_InputType = InputType.Password; m_CharacterValidation = CharacterValidation.Integer; break;
            }
            UpdateLabel();
        }

        void SetToCustomIfContentTypeIsNot(params ContentType[] allowedContentTypes)
        {
            if (contentType == ContentType.Custom) return;
            foreach (var t in allowedContentTypes) if (contentType == t) return;
            contentType = ContentType.Custom;
        }
        void SetToCustom() { if (contentType == ContentType.Custom) return; contentType = ContentType.Custom; }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            if (m_AllowInput) state = SelectionState.Selected;
            base.DoStateTransition(state, instant);
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => textComponent == null ? 0 : textComponent.preferredWidth + (-textComponent.rectTransform.sizeDelta.x);
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => textComponent == null ? 0 : textComponent.preferredHeight + (-textComponent.rectTransform.sizeDelta.y);
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 1;
    }

    /// <summary>Dropdown list building shared by Dropdown and TMPro.TMP_Dropdown: clones the template, one cloned toggle item per option.</summary>
    internal static class DropdownList
    {
        static List<int> PathTo(Transform root, Transform t)
        {
            var path = new List<int>();
            for (; t != null && t != root; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return t == root ? path : null;
        }

        static Transform Follow(Transform root, List<int> path)
        {
            if (path == null) return null;
            var t = root;
            foreach (int i in path) { if (t == null || i >= t.childCount) return null; t = t.GetChild(i); }
            return t;
        }

        /// <summary>Returns the list object, or null when the template holds no Toggle item.</summary>
        internal static GameObject Show(RectTransform template, Transform itemLabel, Transform itemImage, int count, int selected,
                                        Action<int, Transform, Transform> fill, Action<int> onSelect)
        {
            if (template == null) { Debug.LogError("The dropdown template is not assigned. The template needs to be assigned and must have a child GameObject with a Toggle component serving as the item."); return null; }
            var itemToggle = template.GetComponentInChildren<Toggle>(true);
            if (itemToggle == null || itemToggle.transform == template) { Debug.LogError("The dropdown template is not valid. The template must have a child GameObject with a Toggle component serving as the item.", template); return null; }
            var itemTemplate = itemToggle.transform;
            // If the item label or image is not under the item, the path comes back null and that
            // item's fill receives null, so the text or image is skipped without a message; Unity
            // logs an error for such a template and does not open the list.
            var labelPath = itemLabel != null ? PathTo(itemTemplate, itemLabel) : null;
            var imagePath = itemImage != null ? PathTo(itemTemplate, itemImage) : null;
            var itemPath = PathTo(template, itemTemplate);

            bool wasActive = template.gameObject.activeSelf;
            template.gameObject.SetActive(true);
            var list = Object.Instantiate(template.gameObject, template.parent, false);
            template.gameObject.SetActive(wasActive);
            list.name = "Dropdown List";
            var cloneItem = Follow(list.transform, itemPath);
            var itemParent = cloneItem.parent;
            for (int i = 0; i < count; i++)
            {
                // Clones are only parented beside the template item and get no position or size of
                // their own, so any stacking comes from a layout group on that parent; Unity
                // places each item below the previous one and resizes the content rect to fit them
                // all.
                var item = Object.Instantiate(cloneItem.gameObject, itemParent, false);
                item.SetActive(true);
                item.name = "Item " + i;
                fill(i, Follow(item.transform, labelPath), Follow(item.transform, imagePath));
                var toggle = item.GetComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == selected);
                int index = i;
                toggle.onValueChanged.AddListener(on => { if (!on) toggle.SetIsOnWithoutNotify(true); onSelect(index); });
            }
            cloneItem.gameObject.SetActive(false);
            return list;
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] Text m_ItemText;
        [SerializeField] Image m_ItemImage;
        [SerializeField] int m_Value;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        /// <summary>
        /// Only stored in this stub; Unity fades the list in on Show and out on Hide over this many
        /// seconds.
        /// </summary>
        [SerializeField] float m_AlphaFadeSpeed = 0.15f;
        GameObject m_Dropdown;
        static readonly OptionData s_NoOptionData = new OptionData();

        public RectTransform template { get => m_Template; set { m_Template = value; RefreshShownValue(); } }
        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get => m_CaptionImage; set { m_CaptionImage = value; RefreshShownValue(); } }
        public Text itemText { get => m_ItemText; set { m_ItemText = value; RefreshShownValue(); } }
        public Image itemImage { get => m_ItemImage; set { m_ItemImage = value; RefreshShownValue(); } }
        public List<OptionData> options { get => m_Options.options; set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float alphaFadeSpeed { get => m_AlphaFadeSpeed; set => m_AlphaFadeSpeed = value; }
        public int value { get => m_Value; set => Set(value); }
        public bool IsExpanded => m_Dropdown != null;

        protected Dropdown() { }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int value, bool sendCallback = true)
        {
            if (value == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(value, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_CaptionImage) m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            if (m_Template) m_Template.gameObject.SetActive(false);
        }

        protected override void Start() { base.Start(); RefreshShownValue(); }
        protected override void OnDisable() { ImmediateDestroyDropdownList(); base.OnDisable(); }

        public void RefreshShownValue()
        {
            var data = s_NoOptionData;
            if (options.Count > 0) data = options[Mathf.Clamp(m_Value, 0, options.Count - 1)];
            if (m_CaptionText) m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (m_CaptionImage)
            {
                m_CaptionImage.sprite = data?.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var o in options) this.options.Add(new OptionData(o)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (var o in options) this.options.Add(new OptionData(o)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            // Unity's Show also gives the list its own Canvas so it draws above other UI, adds a
            // full-screen blocker that closes the list on an outside click, and moves the list to
            // keep it on screen; this stub does none of these, so the list closes only on an item
            // click, Cancel or disable.
            m_Dropdown = DropdownList.Show(m_Template, m_ItemText ? m_ItemText.transform : null, m_ItemImage ? m_ItemImage.transform : null,
                options.Count, m_Value,
                (i, label, image) =>
                {
                    var t = label ? label.GetComponent<Text>() : null;
                    if (t) t.text = options[i].text;
                    var img = image ? image.GetComponent<Image>() : null;
                    if (img) { img.sprite = options[i].image; img.enabled = img.sprite != null; }
                },
                i => { value = i; Hide(); });
        }

        public void Hide()
        {
            // The list is destroyed at once in this stub; Unity fades it out first and destroys it
            // after alphaFadeSpeed seconds.
            if (m_Dropdown != null) { var d = m_Dropdown; m_Dropdown = null; Destroy(d); }
            Select();
        }

        void ImmediateDestroyDropdownList()
        {
            if (m_Dropdown != null) { Destroy(m_Dropdown); m_Dropdown = null; }
        }
    }
}
