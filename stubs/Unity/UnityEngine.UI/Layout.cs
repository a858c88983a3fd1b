// Stand-in for Unity's UnityEngine.UI layout (LayoutGroup, Horizontal/Vertical/GridLayoutGroup, LayoutElement, ContentSizeFitter,
// AspectRatioFitter, LayoutRebuilder, ILayoutController): a plain layout pass each LateUpdate (and on ForceRebuildLayoutImmediate).
// A child's preferred size is its LayoutElement's, else its current size (no text measuring).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            // Each controller gets both passes in turn, parents before children, with no pass that
            // works out sizes first; Unity's rebuilder calculates sizes bottom-up, then sets all
            // widths, then all heights.
            foreach (var c in layoutRoot.GetComponentsInChildren<ILayoutController>()) { c.SetLayoutHorizontal(); c.SetLayoutVertical(); }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float preferredWidth { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutController
    {
        [SerializeField] private RectOffset m_Padding;
        public RectOffset padding { get => m_Padding ??= new RectOffset(); set => m_Padding = value; }
        public TextAnchor childAlignment { get; set; }
        protected RectTransform rectTransform => (RectTransform)transform;

        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                for (var i = 0; i < transform.childCount; i++)
                    if (transform.GetChild(i) is RectTransform c && c.gameObject.activeSelf && !(c.GetComponent<LayoutElement>() is { ignoreLayout: true })) list.Add(c);
                return list;
            }
        }

        public abstract float preferredHeight { get; }
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
        void LateUpdate() { SetLayoutHorizontal(); SetLayoutVertical(); }

        protected float Inner(int axis) => axis == 0 ? rectTransform.rect.width - padding.horizontal : rectTransform.rect.height - padding.vertical;
        protected float StartOffset(int axis) => axis == 0 ? padding.left : padding.top;
        protected float GetAlignmentOnAxis(int axis) => axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f;
        protected static float Current(RectTransform r, int axis) => axis == 0 ? r.rect.width : r.rect.height;

        // A LayoutElement's preferred (kind 1) or flexible (kind 2) width; -1 where it sets none.
        protected static float Element(RectTransform r, int axis, int kind)
        {
            var e = r.GetComponent<LayoutElement>();
            // Height values are never read, so a LayoutElement cannot set a child's height here,
            // unlike Unity's, which also has minimum and flexible heights.
            if (e == null || axis == 1) return -1;
            return kind == 1 ? e.preferredWidth : e.flexibleWidth;
        }

        protected static float Preferred(RectTransform r, int axis)
        {
            var p = Element(r, axis, 1);
            return p >= 0 ? p : Current(r, axis);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            Vector2 min = rect.anchorMin, max = rect.anchorMax, sizeDelta = rect.sizeDelta, position = rect.anchoredPosition;
            if (axis == 0) { min.x = max.x = 0; sizeDelta.x = size; position.x = pos + size * rect.pivot.x; }
            else { min.y = max.y = 1; sizeDelta.y = size; position.y = -pos - size * (1 - rect.pivot.y); }
            rect.anchorMin = min;
            rect.anchorMax = max;
            rect.sizeDelta = sizeDelta;
            rect.anchoredPosition = position;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        protected abstract bool isVertical { get; }

        public override float preferredHeight => Total(1);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1);

        float Total(int axis)
        {
            var children = rectChildren;
            var along = (axis == 1) == isVertical;
            float total = 0;
            foreach (var c in children) total = along ? total + Preferred(c, axis) : Mathf.Max(total, Preferred(c, axis));
            if (along && children.Count > 1) total += spacing * (children.Count - 1);
            return total + (axis == 0 ? padding.horizontal : padding.vertical);
        }

        float Flexible(RectTransform c, int axis, bool expand) => Mathf.Max(Element(c, axis, 2), expand ? 1 : 0);

        void SetChildrenAlongAxis(int axis)
        {
            var children = rectChildren;
            var control = axis == 0 ? childControlWidth : childControlHeight;
            var expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
            float inner = Inner(axis), align = GetAlignmentOnAxis(axis), pos = StartOffset(axis);
            if ((axis == 1) != isVertical)
            {
                foreach (var c in children)
                {
                    var size = control ? (Flexible(c, axis, expand) > 0 ? inner : Mathf.Min(inner, Preferred(c, axis))) : Current(c, axis);
                    SetChildAlongAxis(c, axis, pos + (inner - size) * align, size);
                }
                return;
            }
            float preferred = spacing * Mathf.Max(0, children.Count - 1), flexible = 0;
            foreach (var c in children) { preferred += control ? Preferred(c, axis) : Current(c, axis); flexible += Flexible(c, axis, expand); }
            // A negative surplus is not spread, so children keep their preferred sizes and run
            // past the end, where Unity shrinks them toward their minimum sizes.
            var surplus = inner - preferred;
            var perFlexible = flexible > 0 && surplus > 0 ? surplus / flexible : 0;
            if (flexible == 0 && surplus > 0) pos += surplus * align;
            foreach (var c in children)
            {
                var current = Current(c, axis);
                var cell = (control ? Preferred(c, axis) : current) + Flexible(c, axis, expand) * perFlexible;
                if (control) SetChildAlongAxis(c, axis, pos, cell);
                else SetChildAlongAxis(c, axis, pos + (cell - current) * align, current);
                pos += cell + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool isVertical => false; }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool isVertical => true; }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        int Columns(int n)
        {
            if (constraint == Constraint.FixedColumnCount) return Mathf.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Mathf.Max(1, (n + constraintCount - 1) / Mathf.Max(1, constraintCount));
            return Mathf.Max(1, Mathf.FloorToInt((Inner(0) + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }

        float Extent(int axis, int count) => count <= 0 ? 0 : axis == 0 ? count * cellSize.x + (count - 1) * spacing.x : count * cellSize.y + (count - 1) * spacing.y;
        int Count(int axis, int n) { var cols = Columns(n); return axis == 0 ? Mathf.Min(cols, n) : (n + cols - 1) / cols; }

        public override float preferredHeight => padding.vertical + Extent(1, Count(1, rectChildren.Count));
        public override void SetLayoutHorizontal() => Place(0);
        public override void SetLayoutVertical() => Place(1);

        void Place(int axis)
        {
            var children = rectChildren;
            var n = children.Count;
            if (n == 0) return;
            var cols = Columns(n);
            var cell = axis == 0 ? cellSize.x : cellSize.y;
            var step = cell + (axis == 0 ? spacing.x : spacing.y);
            var start = StartOffset(axis) + (Inner(axis) - Extent(axis, Count(axis, n))) * GetAlignmentOnAxis(axis);
            // Cells always fill row by row from the upper-left corner; this stub has no
            // startCorner or startAxis, which in Unity choose the first corner and the fill
            // direction.
            for (var i = 0; i < n; i++) SetChildAlongAxis(children[i], axis, start + (axis == 0 ? i % cols : i / cols) * step, cell);
        }
    }

    public class ContentSizeFitter : UIBehaviour, ILayoutController
    {
        public enum FitMode { Unconstrained, PreferredSize }
        public FitMode verticalFit { get; set; }

        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical()
        {
            // Only a LayoutGroup on the same object gives the height, and there is no horizontal
            // fit; Unity's fitter also takes preferred sizes from other layout elements such as
            // text.
            var group = GetComponent<LayoutGroup>();
            if (verticalFit == FitMode.PreferredSize && group != null)
                ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, group.preferredHeight);
        }
        void LateUpdate() => SetLayoutVertical();
    }

    public class AspectRatioFitter : UIBehaviour, ILayoutController
    {
        public enum AspectMode { None, FitInParent, EnvelopeParent }
        [SerializeField] private AspectMode m_AspectMode;
        [SerializeField] private float m_AspectRatio = 1;

        public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; Apply(); } }
        public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; Apply(); } }

        public void SetLayoutHorizontal() => Apply();
        public void SetLayoutVertical() { }
        void LateUpdate() => Apply();

        void Apply()
        {
            var rt = (RectTransform)transform;
            if (m_AspectMode == AspectMode.None || !(rt.parent is RectTransform parent)) return;
            var s = parent.rect.size;
            var width = s.y * m_AspectRatio;
            var byHeight = (width <= s.x) == (m_AspectMode == AspectMode.FitInParent);
            var size = byHeight ? new Vector2(width, s.y) : new Vector2(s.x, s.x / m_AspectRatio);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = size - s;
        }
    }
}
