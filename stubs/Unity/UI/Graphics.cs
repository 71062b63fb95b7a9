// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text): their values kept, nothing drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public abstract partial class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        /// <summary>
        /// Null here, whereas Unity's Graphic returns a white texture by default.
        /// </summary>
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }

    public partial class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
    }

    public partial class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public override Texture mainTexture => m_Texture;
    }

    public partial class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private float m_LineSpacing = 1f;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        /// <summary>Estimated: half the font size per character of the longest line.</summary>
        public virtual float preferredWidth => TextMetrics.Width(m_Text, m_FontSize);
        public virtual float preferredHeight => TextMetrics.Height(m_Text, m_FontSize, m_LineSpacing);
    }

    /// <summary>Text sizes estimated without fonts (stand-in helper).</summary>
    internal static partial class TextMetrics
    {
        public static float Width(string text, float fontSize)
        {
            int longest = 0;
            foreach (string line in (text ?? "").Split('\n')) longest = Math.Max(longest, line.Length);
            // No font is read: "a\nbcd" at size 14 gives 3 × 14 × 0.5 = 21, where Unity measures
            // the glyphs.
            return longest * fontSize * 0.5f;
        }

        public static float Height(string text, float fontSize, float lineSpacing)
        {
            int lines = string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length;
            // Each newline-separated line counts fontSize times the spacing, which is never less
            // than 1, so "a\nbcd" at size 14 gives 28.
            return lines * fontSize * Math.Max(1f, lineSpacing);
        }
    }
}
