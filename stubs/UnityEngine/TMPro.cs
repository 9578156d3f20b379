// Stand-in for TextMesh Pro: text components, the input field (typing with its content type and
// character limit, onValueChanged/onEndEdit/onSubmit, password masking) and the dropdown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7, Social = 8, Search = 9, DecimalPad = 10 }
    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
        /// <summary>
        /// Both are always false here, as if no on-screen keyboard existed, while Unity reports
        /// true on devices that have one.
        /// </summary>
        public static bool isSupported => false;
        public static bool visible => false;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Justified = 520, Midline = 4610, Capline = 8706 }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }
    public enum TextWrappingModes { NoWrap, Normal, PreserveWhitespace, PreserveWhitespaceNoWrap }

    public class TMP_FontAsset : UnityEngine.Object { }
    public class TMP_SpriteAsset : UnityEngine.Object { }

    public class TMP_Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public float fontSizeMin { get; set; }
        public float fontSizeMax { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public TextOverflowModes overflowMode { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TMP_FontAsset font { get; set; }
        public Material fontMaterial { get; set; }
        public Color faceColor { get; set; } = Color.white;
        public Color outlineColor { get; set; }
        public float outlineWidth { get; set; }
        public float characterSpacing { get; set; }
        public float lineSpacing { get; set; }
        public Vector4 margin { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public bool isRightToLeftText { get; set; }
        /// <summary>
        /// A rough guess of half the font size per visible character, so "Hi" at size 36 gives 36,
        /// and preferredHeight is one line whatever the text; TMP measures the glyphs and wrapping.
        /// </summary>
        public float preferredWidth => Visible.Length * fontSize * 0.5f;
        public float preferredHeight => fontSize * 1.2f;
        /// <summary>
        /// Every &lt;...&gt; span is removed while richText is on, even tags TMP does not recognise
        /// and would show as text.
        /// </summary>
        string Visible => richText ? System.Text.RegularExpressions.Regex.Replace(m_Text, "<[^>]+>", "") : m_Text;
        public void SetText(string value) => text = value;
        /// <summary>
        /// Only a literal {0} is replaced, using the float's default formatting, so TMP's {0:2}
        /// form for decimal places is left in the text.
        /// </summary>
        public void SetText(string format, float arg0) => text = format.Replace("{0}", arg0.ToString());
        /// <summary>
        /// Both overloads do nothing, and no mesh is built.
        /// </summary>
        public void ForceMeshUpdate() { }
        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false) { }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class TextSelectionEvent : UnityEvent<string, int, int> { }

        string m_Text = "";
        ContentType m_ContentType;
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public char asteriskChar { get; set; } = '*';
        public int caretPosition { get; set; }
        public int stringPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public bool readOnly { get; set; }
        public bool onFocusSelectAll { get; set; } = true;
        public bool richText { get; set; } = true;
        public bool shouldHideMobileInput { get; set; }
        public bool isFocused { get; private set; }
        public TMP_FontAsset fontAsset { get; set; }
        public float pointSize { get; set; }

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.Password: inputType = InputType.Password; characterValidation = CharacterValidation.None; break;
                    case ContentType.Pin: inputType = InputType.Password; characterValidation = CharacterValidation.Digit; break;
                    case ContentType.IntegerNumber: inputType = InputType.Standard; characterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: inputType = InputType.Standard; characterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: inputType = InputType.Standard; characterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: inputType = InputType.Standard; characterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: inputType = InputType.Standard; characterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Standard: inputType = InputType.Standard; characterValidation = CharacterValidation.None; break;
                }
            }
        }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string value) => SetText(value, false);

        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (lineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\r", "");
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            caretPosition = stringPosition = value.Length;
            if (textComponent != null) textComponent.text = DisplayText;
            if (notify) onValueChanged.Invoke(m_Text);
        }

        /// <summary>What the field shows: the text, or its mask for a password.</summary>
        public string DisplayText => inputType == InputType.Password || contentType == ContentType.Password || contentType == ContentType.Pin ? new string(asteriskChar, m_Text.Length) : m_Text;

        bool Accepts(char c, string current)
        {
            switch (characterValidation)
            {
                case CharacterValidation.Digit: return char.IsDigit(c);
                case CharacterValidation.Integer: return char.IsDigit(c) || (c == '-' && current.Length == 0);
                case CharacterValidation.Decimal: return char.IsDigit(c) || (c == '.' && !current.Contains(".")) || (c == '-' && current.Length == 0);
                case CharacterValidation.Alphanumeric: return char.IsLetterOrDigit(c);
                case CharacterValidation.Name: return char.IsLetter(c) || c == ' ' || c == '\'' || c == '-';
                case CharacterValidation.EmailAddress: return char.IsLetterOrDigit(c) || "@._-+!#$%&'*/=?^`{|}~".IndexOf(c) >= 0;
                default: return true;
            }
        }

        /// <summary>Types the text as a keyboard would: each accepted character fires onValueChanged,
        /// and the edit ends with onEndEdit.</summary>
        public void Type(string typed)
        {
            if (!IsInteractable() || readOnly) return;
            ActivateInputField();
            foreach (char c in typed)
            {
                if (characterLimit > 0 && m_Text.Length >= characterLimit) break;
                if (!Accepts(c, m_Text)) continue;
                SetText(m_Text + c, true);
            }
            DeactivateInputField();
        }

        /// <summary>Clears the field as select-all and delete would, with onValueChanged.</summary>
        public void ClearTyped() { if (IsInteractable() && !readOnly) SetText("", true); }

        public void ActivateInputField()
        {
            if (isFocused) return;
            isFocused = true;
            onSelect.Invoke(m_Text);
        }
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }
        public void Submit() { onSubmit.Invoke(m_Text); DeactivateInputField(); }
        /// <summary>
        /// The shift argument is ignored, so the caret moves to the end without extending a
        /// selection, which TMP does when shift is true.
        /// </summary>
        public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }
        public void ForceLabelUpdate() { if (textComponent != null) textComponent.text = DisplayText; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) { Select(); ActivateInputField(); }
        }
        public virtual void OnSubmit(BaseEventData eventData) => Submit();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        public class OptionData
        {
            public string text { get; set; }
            public Sprite image { get; set; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class OptionDataList { public List<OptionData> options { get; set; } = new List<OptionData>(); }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        int m_Value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public TMP_Text captionText { get; set; }
        public Graphic placeholder { get; set; }
        public int value
        {
            get => m_Value;
            // No clamping is done here, so an index outside the options is stored as given and
            // shows an empty caption, whereas TMP clamps it to the option range.
            set { if (m_Value == value) return; m_Value = value; RefreshShownValue(); onValueChanged.Invoke(value); }
        }
        public void SetValueWithoutNotify(int v) { m_Value = v; RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> names) { options.AddRange(names.Select(n => new OptionData(n))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> items) { options.AddRange(items); RefreshShownValue(); }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value >= 0 && m_Value < options.Count ? options[m_Value].text : "";
        }
        /// <summary>
        /// Clicking does nothing here, while TMP opens the option list.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
