// Stand-in for UnityEngine.UI layout (layout groups, LayoutElement, ContentSizeFitter, LayoutRebuilder, the layout pass at the end of each frame) and ScrollRect: children stacked by preferred size.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        int layoutPriority { get; }
    }

    public partial interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public partial interface ILayoutGroup : ILayoutController { }
    public partial interface ILayoutSelfController : ILayoutController { }
    public partial interface ILayoutIgnorer { bool ignoreLayout { get; } }

    [RequireComponent(typeof(RectTransform))]
    public partial class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual int layoutPriority { get => m_LayoutPriority; set => m_LayoutPriority = value; }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        protected RectTransform rectTransform => transform as RectTransform;

        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                foreach (Transform t in transform)
                {
                    if (!(t is RectTransform rt) || !t.gameObject.activeInHierarchy) continue;
                    ILayoutIgnorer ignorer = t.GetComponent<ILayoutIgnorer>();
                    if (ignorer != null && ignorer.ignoreLayout) continue;
                    list.Add(rt);
                }
                return list;
            }
        }

        public virtual float minWidth => LayoutUtility.Total(this, 0, false);
        public virtual float preferredWidth => LayoutUtility.Total(this, 0, true);
        public virtual float minHeight => LayoutUtility.Total(this, 1, false);
        public virtual float preferredHeight => LayoutUtility.Total(this, 1, true);
        public virtual int layoutPriority => 0;
        /// <summary>
        /// Each axis runs the same full Arrange, with no separate input pass. Unity's groups first
        /// gather child sizes through CalculateLayoutInputHorizontal and
        /// CalculateLayoutInputVertical, which this stub does not have.
        /// </summary>
        public virtual void SetLayoutHorizontal() => Arrange();
        public virtual void SetLayoutVertical() => Arrange();

        /// <summary>Size of the content along an axis: the sum (axis of the group) or the largest child, plus padding.</summary>
        internal abstract float ContentSize(int axis, bool preferred);

        /// <summary>Places the children (top-left first).</summary>
        internal abstract void Arrange();

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            rect.anchorMin = new Vector2(0f, 1f);
            rect.anchorMax = new Vector2(0f, 1f);
            Vector2 sd = rect.sizeDelta;
            sd[axis] = size;
            rect.sizeDelta = sd;
            Vector2 ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = ap;
        }
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ReverseArrangement;

        internal abstract int Axis { get; }

        internal override float ContentSize(int axis, bool preferred)
        {
            List<RectTransform> children = rectChildren;
            float total = 0f;
            foreach (RectTransform c in children)
            {
                float size = LayoutUtility.GetSize(c, axis, preferred);
                total = axis == Axis ? total + size : Math.Max(total, size);
            }
            if (axis == Axis && children.Count > 1) total += m_Spacing * (children.Count - 1);
            return total + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
        }

        internal override void Arrange()
        {
            List<RectTransform> children = rectChildren;
            if (m_ReverseArrangement) children.Reverse();
            int axis = Axis;
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            bool controlAlong = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool controlAcross = axis == 0 ? m_ChildControlHeight : m_ChildControlWidth;
            Rect r = rectTransform != null ? rectTransform.rect : new Rect();
            float across = (axis == 0 ? r.height - m_Padding.vertical : r.width - m_Padding.horizontal);
            foreach (RectTransform c in children)
            {
                // Children get only their preferred size along the axis. Unity also hands out
                // spare space by flexible size and child force expand, and applies child
                // alignment; this stub does none of these.
                float size = controlAlong ? LayoutUtility.GetSize(c, axis, true) : c.sizeDelta[axis];
                SetChildAlongAxis(c, axis, pos, size);
                // A controlled child always fills the whole inner width or height. Unity does that
                // only under child force expand or a flexible size, and otherwise gives the child
                // its preferred size, up to the space available.
                float acrossSize = controlAcross ? Math.Max(across, 0f) : c.sizeDelta[1 - axis];
                SetChildAlongAxis(c, 1 - axis, 1 - axis == 0 ? m_Padding.left : m_Padding.top, acrossSize);
                pos += size + m_Spacing;
            }
        }
    }

    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override int Axis => 0;
    }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override int Axis => 1;
    }

    public partial class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] protected Axis m_StartAxis;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }

        private int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (count + m_ConstraintCount - 1) / m_ConstraintCount);
            float width = rectTransform != null ? rectTransform.rect.width - m_Padding.horizontal : 0f;
            return Math.Max(1, (int)Math.Floor((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        /// <summary>
        /// The preferred flag is ignored, so min and preferred sizes come out equal. In Unity a
        /// flexible grid reports one column as its min width and the ceiling of the square root of
        /// the child count as its preferred width.
        /// </summary>
        internal override float ContentSize(int axis, bool preferred)
        {
            int count = rectChildren.Count;
            int columns = Math.Min(Columns(count), Math.Max(count, 1));
            int rows = count == 0 ? 0 : (count + columns - 1) / columns;
            int n = axis == 0 ? columns : rows;
            return (axis == 0 ? m_Padding.horizontal : m_Padding.vertical) + n * m_CellSize[axis] + Math.Max(0, n - 1) * m_Spacing[axis];
        }

        internal override void Arrange()
        {
            List<RectTransform> children = rectChildren;
            int columns = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                int col = m_StartAxis == Axis.Horizontal ? i % columns : i / Math.Max(1, (children.Count + columns - 1) / columns);
                int row = m_StartAxis == Axis.Horizontal ? i / columns : i % Math.Max(1, (children.Count + columns - 1) / columns);
                SetChildAlongAxis(children[i], 0, m_Padding.left + col * (m_CellSize.x + m_Spacing.x), m_CellSize.x);
                SetChildAlongAxis(children[i], 1, m_Padding.top + row * (m_CellSize.y + m_Spacing.y), m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] protected FitMode m_HorizontalFit;
        [SerializeField] protected FitMode m_VerticalFit;

        public virtual void SetLayoutHorizontal() => Fit(0, m_HorizontalFit);
        public virtual void SetLayoutVertical() => Fit(1, m_VerticalFit);

        private void Fit(int axis, FitMode mode)
        {
            if (mode == FitMode.Unconstrained || !(transform is RectTransform rt)) return;
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetSize(rt, axis, mode == FitMode.PreferredSize));
        }
    }

    public static partial class LayoutUtility
    {
        /// <summary>The size the layout gives an object: LayoutElement values, else a group's content, else texts' estimate, else its rect.</summary>
        internal static float GetSize(RectTransform rect, int axis, bool preferred)
        {
            float best = -1f;
            int priority = int.MinValue;
            foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = axis == 0 ? (preferred ? Math.Max(e.preferredWidth, e.minWidth) : e.minWidth) : (preferred ? Math.Max(e.preferredHeight, e.minHeight) : e.minHeight);
                if (v < 0f) continue;
                if (e.layoutPriority > priority || (e.layoutPriority == priority && v > best))
                {
                    best = v;
                    priority = e.layoutPriority;
                }
            }
            // With no usable layout element, this stub falls back to a Text's estimate and then to
            // the rect's current size, where Unity returns 0. Unity also takes the larger of min
            // and preferred across all components, not per component.
            if (best >= 0f) return best;
            Text text = rect.GetComponent<Text>();
            if (text != null) return axis == 0 ? text.preferredWidth : text.preferredHeight;
            return rect.rect.size[axis];
        }

        internal static float Total(LayoutGroup group, int axis, bool preferred) => group.ContentSize(axis, preferred);
    }

    public partial class LayoutRebuilder
    {
        /// <summary>Lays out the subtree at once: children first (sizes fitted), then the groups place their children.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            // Unity sets layout top-down after a bottom-up input pass: the root's self controllers
            // run first, then its other controllers, then its children. Here children are laid out
            // first and self controllers run last.
            foreach (Transform child in layoutRoot)
            {
                if (child is RectTransform rt && child.gameObject.activeInHierarchy) ForceRebuildLayoutImmediate(rt);
            }
            foreach (ILayoutController c in layoutRoot.GetComponents<ILayoutController>())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                if (c is ILayoutSelfController) continue;
                c.SetLayoutHorizontal();
                c.SetLayoutVertical();
            }
            foreach (ILayoutSelfController c in layoutRoot.GetComponents<ILayoutSelfController>())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                c.SetLayoutHorizontal();
                c.SetLayoutVertical();
            }
        }
    }

    /// <summary>Unity's layout pass before the canvases are drawn: at the end of each frame every outermost active layout group lays out its subtree (stand-in, not Unity API).</summary>
    internal static class CanvasLayoutUpdate
    {
        [RuntimeInitializeOnLoadMethod]
        private static void Hook()
        {
            StandIn.Player.FrameEnded -= PerformLayout;
            StandIn.Player.FrameEnded += PerformLayout;
        }

        private static void PerformLayout()
        {
            foreach (LayoutGroup group in Object.FindObjectsOfType<LayoutGroup>())
            {
                if (group.isActiveAndEnabled && (group.transform.parent == null || group.transform.parent.GetComponentInParent<LayoutGroup>(false) == null))
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(group.transform as RectTransform);
                }
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class ScrollRect : UIBehaviour, ILayoutGroup
    {
        [Serializable]
        public partial class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }

        protected override void OnEnable()
        {
            // Only the vertical scrollbar is wired. Unity also listens to the horizontal one, so
            // here moving it does not scroll the content.
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
        }

        private void SetVerticalNormalizedPosition(float value) => SetNormalized(value, 1);

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        /// <summary>Scroll position on an axis: 0 at the start (left / bottom), 1 at the end (right / top); 0 when the content fits.</summary>
        private float GetNormalized(int axis)
        {
            if (m_Content == null || ViewRect == null) return 0f;
            float contentSize = m_Content.rect.size[axis];
            float viewSize = ViewRect.rect.size[axis];
            float hidden = contentSize - viewSize;
            if (hidden <= 0f) return 0f;
            float offset = axis == 0 ? -m_Content.anchoredPosition.x : m_Content.anchoredPosition.y;
            return axis == 0 ? Mathf.Clamp01(offset / hidden) : Mathf.Clamp01(1f - offset / hidden);
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null || ViewRect == null) return;
            float hidden = m_Content.rect.size[axis] - ViewRect.rect.size[axis];
            float offset = hidden > 0f ? (axis == 0 ? value : 1f - value) * hidden : 0f;
            Vector2 ap = m_Content.anchoredPosition;
            ap[axis] = axis == 0 ? -offset : offset;
            if (ap == m_Content.anchoredPosition) return;
            m_Content.anchoredPosition = ap;
            Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
            if (bar != null) bar.SetValueWithoutNotify(value);
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        /// <summary>
        /// Empty here, whereas Unity's ScrollRect uses these to resize the viewport and place
        /// auto-hiding scrollbars.
        /// </summary>
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
}
