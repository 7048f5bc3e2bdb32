// Stand-in for Unity's UnityEngine.UI layout and scrolling (ScrollRect, LayoutGroup, GridLayoutGroup).
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Drag moves the content by the pointer delta on the enabled axes; no inertia or elasticity.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        /// <summary>
        /// The pointer button is ignored here; Unity's ScrollRect begins a drag only for the left
        /// mouse button.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || m_Content == null) return;
            var p = m_Content.localPosition;
            // Adds the raw screen-space delta; Unity measures the drag from the pointer's position
            // in the viewport's local space, so canvas scaling changes the distance there.
            if (m_Horizontal) p.x += eventData.delta.x;
            if (m_Vertical) p.y += eventData.delta.y;
            m_Content.localPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Unity rebuilds layout before the frame is drawn; here after the scripts' LateUpdate would be
        // the same moment, so it runs in LateUpdate (before WaitForEndOfFrame).
        protected virtual void LateUpdate() { SetLayout(); }

        public abstract void SetLayout();
    }

    /// <summary>Places the active children in cells as Unity does (upper-left alignment, no padding).</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] private Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] private Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] private Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        public override void SetLayout()
        {
            var rt = rectTransform;
            if (rt == null) return;
            var children = new System.Collections.Generic.List<RectTransform>();
            for (int i = 0; i < rt.childCount; i++)
            {
                var c = rt.GetChild(i) as RectTransform;
                // Takes every active RectTransform child; Unity's layout groups also skip children
                // with a LayoutElement whose ignoreLayout is set.
                if (c != null && c.gameObject.activeSelf) children.Add(c);
            }
            int n = children.Count;
            if (n == 0) return;
            Rect rect = rt.rect;

            int countX = 1, countY = 1;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                countX = m_ConstraintCount;
                if (n > countX) countY = n / countX + (n % countX > 0 ? 1 : 0);
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                countY = m_ConstraintCount;
                if (n > countY) countX = n / countY + (n % countY > 0 ? 1 : 0);
            }
            else
            {
                countX = m_CellSize.x + m_Spacing.x <= 0 ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((rect.width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
                countY = m_CellSize.y + m_Spacing.y <= 0 ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((rect.height + m_Spacing.y + 0.001f) / (m_CellSize.y + m_Spacing.y)));
            }

            int cornerX = (int)m_StartCorner % 2, cornerY = (int)m_StartCorner / 2;
            int perMain, actualX, actualY;
            if (m_StartAxis == Axis.Horizontal)
            {
                perMain = countX;
                actualX = Mathf.Clamp(countX, 1, n);
                actualY = Mathf.Clamp(countY, 1, Mathf.CeilToInt(n / (float)perMain));
            }
            else
            {
                perMain = countY;
                actualY = Mathf.Clamp(countY, 1, n);
                actualX = Mathf.Clamp(countX, 1, Mathf.CeilToInt(n / (float)perMain));
            }

            for (int i = 0; i < n; i++)
            {
                int px, py;
                if (m_StartAxis == Axis.Horizontal) { px = i % perMain; py = i / perMain; }
                else { px = i / perMain; py = i % perMain; }
                if (cornerX == 1) px = actualX - 1 - px;
                if (cornerY == 1) py = actualY - 1 - py;

                var child = children[i];
                child.anchorMin = child.anchorMax = new Vector2(0, 1);
                child.sizeDelta = m_CellSize;
                var pivot = child.pivot;
                float x = (m_CellSize.x + m_Spacing.x) * px + m_CellSize.x * pivot.x;
                float y = (m_CellSize.y + m_Spacing.y) * py + m_CellSize.y * (1 - pivot.y);
                child.anchoredPosition = new Vector2(x, -y);
            }
        }
    }
}
