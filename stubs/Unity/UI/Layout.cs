// Stand-in for uGUI auto layout (UnityEngine.UI layout groups, ContentSizeFitter, LayoutElement, LayoutRebuilder).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [System.Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        /// <summary>
        /// Only preferredWidth and preferredHeight are read, in LayoutRebuilder.Preferred, and the
        /// min and flexible sizes are ignored. Real uGUI uses all three kinds of size when layout
        /// groups size and share space.
        /// </summary>
        public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment = TextAnchor.UpperLeft;
        public RectTransform rectTransform => (RectTransform)transform;
        // The size the children need, computed by the last layout pass.
        internal Vector2 preferredSize;

        protected List<RectTransform> Children() => rectTransform.Cast<Transform>().OfType<RectTransform>()
            .Where(c => c.gameObject.activeSelf && !(c.GetComponent<LayoutElement>() is LayoutElement e && e.enabled && e.ignoreLayout)).ToList();

        internal abstract void Arrange();

        // Places a child by its top-left inset from this rect's top-left corner.
        protected void Place(RectTransform child, int axis, float inset, float size, bool setSize)
        {
            var min = child.anchorMin; var max = child.anchorMax;
            min[axis] = max[axis] = axis == 0 ? 0 : 1;
            child.anchorMin = min; child.anchorMax = max;
            if (setSize) { var s = child.sizeDelta; s[axis] = size; child.sizeDelta = s; }
            var p = child.anchoredPosition;
            p[axis] = axis == 0 ? inset + size * child.pivot.x : -inset - size * (1 - child.pivot.y);
            child.anchoredPosition = p;
        }

        protected float Align(int axis, float free) => free * ((axis == 0 ? (int)childAlignment % 3 : (int)childAlignment / 3) * 0.5f);

        // Layout groups of a layout root re-arrange each frame, as uGUI does before drawing.
        protected virtual void LateUpdate()
        {
            // This rebuilds every frame even when nothing has changed, whereas uGUI rebuilds only
            // the layouts that were marked dirty.
            if (transform.parent == null || transform.parent.GetComponent<LayoutGroup>() == null) LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
        public bool childControlWidth = true, childControlHeight = true;
        public bool childScaleWidth, childScaleHeight;
        public bool reverseArrangement;
        protected abstract int Axis { get; }

        internal override void Arrange()
        {
            int axis = Axis, cross = 1 - axis;
            var children = Children();
            if (reverseArrangement) children.Reverse();
            var size = rectTransform.rect.size;
            bool control = axis == 0 ? childControlWidth : childControlHeight, controlCross = axis == 0 ? childControlHeight : childControlWidth;
            bool expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight, expandCross = axis == 0 ? childForceExpandHeight : childForceExpandWidth;
            bool scale = axis == 0 ? childScaleWidth : childScaleHeight;
            float padStart = axis == 0 ? padding.left : padding.top, padAll = axis == 0 ? padding.horizontal : padding.vertical;
            float crossStart = axis == 0 ? padding.top : padding.left, crossAll = axis == 0 ? padding.vertical : padding.horizontal;
            var sizes = children.Select(c => (control ? LayoutRebuilder.Preferred(c)[axis] : c.rect.size[axis]) * (scale ? c.localScale[axis] : 1)).ToList();
            float total = sizes.Sum() + spacing * Mathf.Max(0, children.Count - 1);
            float free = size[axis] - padAll - total;
            // The free space is split equally among the children, unlike uGUI, which shares it out
            // by the children's flexible sizes.
            if (expand && control && free > 0 && children.Count > 0) { for (int i = 0; i < sizes.Count; i++) sizes[i] += free / children.Count; free = 0; }
            float pos = padStart + (free > 0 ? Align(axis, free) : 0), maxCross = 0, innerCross = size[cross] - crossAll;
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                float crossSize = controlCross ? (expandCross ? innerCross : LayoutRebuilder.Preferred(c)[cross]) : c.rect.size[cross];
                maxCross = Mathf.Max(maxCross, controlCross ? LayoutRebuilder.Preferred(c)[cross] : crossSize);
                Place(c, axis, pos, sizes[i] / (scale ? Mathf.Max(c.localScale[axis], 1e-5f) : 1), control);
                Place(c, cross, crossStart + Align(cross, Mathf.Max(0, innerCross - crossSize)), crossSize, controlCross);
                pos += sizes[i] + spacing;
            }
            var pref = Vector2.zero;
            pref[axis] = padAll + total; pref[cross] = crossAll + maxCross;
            preferredSize = pref;
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int Axis => 0; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int Axis => 1; }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Corner startCorner;
        public Axis startAxis;
        public Constraint constraint;
        public int constraintCount = 2;

        internal override void Arrange()
        {
            var children = Children();
            int n = children.Count, cols;
            if (constraint == Constraint.FixedColumnCount) cols = constraintCount;
            else if (constraint == Constraint.FixedRowCount) cols = Mathf.CeilToInt(n / (float)Mathf.Max(1, constraintCount));
            else cols = Mathf.FloorToInt((rectTransform.rect.width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x));
            cols = Mathf.Max(1, Mathf.Min(cols, Mathf.Max(1, n)));
            int rows = Mathf.Max(1, Mathf.CeilToInt(n / (float)cols));
            for (int i = 0; i < n; i++)
            {
                int col = startAxis == Axis.Horizontal ? i % cols : i / rows, row = startAxis == Axis.Horizontal ? i / cols : i % rows;
                if (startCorner == Corner.UpperRight || startCorner == Corner.LowerRight) col = cols - 1 - col;
                if (startCorner == Corner.LowerLeft || startCorner == Corner.LowerRight) row = rows - 1 - row;
                // Cells start from the padding corner whatever childAlignment is, unlike uGUI,
                // where childAlignment positions the whole grid block inside the rect.
                Place(children[i], 0, padding.left + col * (cellSize.x + spacing.x), cellSize.x, true);
                Place(children[i], 1, padding.top + row * (cellSize.y + spacing.y), cellSize.y, true);
            }
            preferredSize = new Vector2(padding.horizontal + cols * cellSize.x + (cols - 1) * spacing.x, padding.vertical + rows * cellSize.y + (rows - 1) * spacing.y);
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;

        internal void Fit()
        {
            var rt = (RectTransform)transform;
            var pref = LayoutRebuilder.Preferred(rt);
            var size = rt.sizeDelta;
            // MinSize takes the preferred size here too, unlike uGUI, which fits MinSize to the
            // element's minimum size.
            if (horizontalFit != FitMode.Unconstrained) size.x = pref.x;
            if (verticalFit != FitMode.Unconstrained) size.y = pref.y;
            rt.sizeDelta = size;
        }
    }

    public static class LayoutRebuilder
    {
        // Children first (their sizes feed the parent), then this rect's fitter and group.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (Transform child in layoutRoot) if (child is RectTransform rt && child.gameObject.activeSelf) ForceRebuildLayoutImmediate(rt);
            var group = layoutRoot.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) group.Arrange();
            var fitter = layoutRoot.GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.enabled) { fitter.Fit(); if (group != null && group.enabled) group.Arrange(); }
        }

        // A layout element's preferred size: LayoutElement, then its layout group, then its text, else its current size.
        internal static Vector2 Preferred(RectTransform rt)
        {
            var size = rt.rect.size;
            var group = rt.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) size = group.preferredSize;
            else if (rt.GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text tmp) size = new Vector2(tmp.preferredWidth, tmp.preferredHeight);
            var e = rt.GetComponent<LayoutElement>();
            if (e != null && e.enabled) { if (e.preferredWidth >= 0) size.x = e.preferredWidth; if (e.preferredHeight >= 0) size.y = e.preferredHeight; }
            return size;
        }
    }
}
