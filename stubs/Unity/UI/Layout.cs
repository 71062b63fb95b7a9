// Stand-in for UnityEngine.UI layout (layout groups, LayoutElement, ContentSizeFitter, LayoutRebuilder) and ScrollRect: children stacked by preferred size.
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
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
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
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;
        [SerializeField] private int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
        public virtual int layoutPriority { get => m_LayoutPriority; set => m_LayoutPriority = value; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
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
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => LayoutUtility.Total(this, 1, false);
        public virtual float preferredHeight => LayoutUtility.Total(this, 1, true);
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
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

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null) return;
            SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);
        }
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;
        [SerializeField] protected bool m_ReverseArrangement;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
        public bool childScaleWidth { get => m_ChildScaleWidth; set => m_ChildScaleWidth = value; }
        public bool childScaleHeight { get => m_ChildScaleHeight; set => m_ChildScaleHeight = value; }
        public bool reverseArrangement { get => m_ReverseArrangement; set => m_ReverseArrangement = value; }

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
                float size = controlAlong ? LayoutUtility.GetSize(c, axis, true) : c.sizeDelta[axis];
                SetChildAlongAxis(c, axis, pos, size);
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
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] protected Corner m_StartCorner;
        [SerializeField] protected Axis m_StartAxis;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Corner startCorner { get => m_StartCorner; set => m_StartCorner = value; }
        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }

        private int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (count + m_ConstraintCount - 1) / m_ConstraintCount);
            float width = rectTransform != null ? rectTransform.rect.width - m_Padding.horizontal : 0f;
            return Math.Max(1, (int)Math.Floor((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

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

        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }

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
            if (best >= 0f) return best;
            Text text = rect.GetComponent<Text>();
            if (text != null) return axis == 0 ? text.preferredWidth : text.preferredHeight;
            return rect.rect.size[axis];
        }

        internal static float Total(LayoutGroup group, int axis, bool preferred) => group.ContentSize(axis, preferred);

        public static float GetPreferredWidth(RectTransform rect) => GetSize(rect, 0, true);
        public static float GetPreferredHeight(RectTransform rect) => GetSize(rect, 1, true);
        public static float GetMinWidth(RectTransform rect) => GetSize(rect, 0, false);
        public static float GetMinHeight(RectTransform rect) => GetSize(rect, 1, false);
        public static float GetPreferredSize(RectTransform rect, int axis) => GetSize(rect, axis, true);
        public static float GetMinSize(RectTransform rect, int axis) => GetSize(rect, axis, false);
    }

    public partial class LayoutRebuilder
    {
        /// <summary>Lays out the subtree at once: children first (sizes fitted), then the groups place their children.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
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

        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ILayoutGroup
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }

        [Serializable]
        public partial class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public Scrollbar horizontalScrollbar { get => m_HorizontalScrollbar; set => m_HorizontalScrollbar = value; }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public float horizontalScrollbarSpacing { get; set; }
        public float verticalScrollbarSpacing { get; set; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get; set; }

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

        public void StopMovement() { velocity = Vector2.zero; }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null || !IsActive()) return;
            Vector2 d = eventData.delta;
            if (!m_Horizontal) d.x = 0f;
            if (!m_Vertical) d.y = 0f;
            m_Content.anchoredPosition += d;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (m_Content == null || !IsActive()) return;
            Vector2 d = data.scrollDelta * m_ScrollSensitivity;
            d.y *= -1f;
            if (!m_Horizontal) d.x = 0f;
            if (!m_Vertical) d.y = 0f;
            m_Content.anchoredPosition += d;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }
}
