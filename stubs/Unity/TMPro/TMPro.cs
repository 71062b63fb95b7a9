// Stand-in for TextMesh Pro (TMPro): text components, input field and dropdown; values kept, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of TextMeshPro and TextMeshProUGUI: the text and its settings; sizes are estimated.</summary>
    public abstract partial class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        /// <summary>
        /// Width is estimated from the character count and font size through TextMetrics, whereas
        /// TextMesh Pro measures the laid-out glyphs of the font asset.
        /// </summary>
        public virtual float preferredWidth => TextMetrics.Width(m_text, m_fontSize);
        public virtual float preferredHeight => TextMetrics.Height(m_text, m_fontSize, 1f);
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        /// <summary>
        /// Empty here, so no mesh or text info is rebuilt, whereas in TextMesh Pro this call
        /// regenerates the text mesh.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false) { }
    }

    public partial class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
        public virtual int layoutPriority => 0;
    }

    public partial class TextMeshPro : TMP_Text
    {
    }

    public partial class TMP_SubMeshUI : MaskableGraphic
    {
    }

    public partial class TMP_InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable] public partial class SubmitEvent : UnityEvent<string> { }
        [Serializable] public partial class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public partial class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private LineType m_LineType;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool m_Focused;

        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public bool multiLine => m_LineType != LineType.SingleLine;
        public bool shouldActivateOnSelect { get; set; } = true;
        public char asteriskChar { get; set; } = '*';
        public int caretPosition { get; set; }

        public string text { get => m_Text; set => SetText(value, true); }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        protected virtual void SetText(string value, bool sendCallback)
        {
            string v = value ?? "";
            if (!multiLine) v = v.Replace("\n", "").Replace("\r", "");
            if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
            if (m_Text == v) return;
            m_Text = v;
            caretPosition = Math.Min(caretPosition, v.Length);
            if (m_TextComponent != null) m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string(asteriskChar, v.Length) : v;
            if (m_Placeholder != null) m_Placeholder.enabled = v.Length == 0;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Focus takes effect at once here, whereas TextMesh Pro only marks the field to
            // activate on its next update.
            m_Focused = true;
            caretPosition = m_Text.Length;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            if (shouldActivateOnSelect) ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        /// <summary>What a user's typing does (stand-in console): focus, the new text, then Enter (onSubmit and onEndEdit).</summary>
        internal void TypeAndSubmit(string value)
        {
            if (!m_Focused)
            {
                m_OnSelect.Invoke(m_Text);
                ActivateInputField();
            }
            if (m_ReadOnly) return;
            text = value;
            m_Focused = false;
            m_OnSubmit.Invoke(m_Text);
            m_OnEndEdit.Invoke(m_Text);
        }
    }

    public partial class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public partial class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public partial class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable]
        public partial class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private bool m_Expanded;

        public List<OptionData> options { get => m_Options.options; set { m_Options.options = value; RefreshShownValue(); } }
        public int value { get => m_Value; set => Set(value, true); }

        private void Set(int v, bool sendCallback)
        {
            if (v == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(v, m_Placeholder != null ? -1 : 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 && m_Value >= 0 && m_Value < options.Count ? options[m_Value] : new OptionData();
            if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data.image;
                m_CaptionImage.enabled = data.image != null;
            }
            if (m_Placeholder != null) m_Placeholder.enabled = options.Count == 0 || m_Value == -1;
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        /// <summary>
        /// Only sets a flag and builds no list of option items, whereas TextMesh Pro creates and
        /// shows the dropdown list object.
        /// </summary>
        public void Show() { if (IsActive() && IsInteractable()) m_Expanded = true; }
        public void Hide() { m_Expanded = false; }
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
    }
}

namespace UnityEngine
{
}
