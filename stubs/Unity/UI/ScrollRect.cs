// Stand-in for uGUI ScrollRect (UnityEngine.UI): content moved by drag, wheel, inertia and normalized positions.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;
        public Scrollbar horizontalScrollbar;
        public Scrollbar verticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get; set; }

        private bool m_Dragging;
        private Vector2 m_PointerStart, m_ContentStart, m_PrevPosition;

        protected RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

        // Content bounds in the view's space, grown to the view's size around the content pivot (as uGUI does).
        private void Bounds(out Vector2 cMin, out Vector2 cMax, out Vector2 vMin, out Vector2 vMax)
        {
            var view = viewRect.rect;
            vMin = view.min; vMax = view.max;
            if (content == null) { cMin = vMin; cMax = vMax; return; }
            if (content.parent == viewRect)
            {
                // The content's rect from its anchors, pivot and size in the view, as uGUI places it.
                var size = Vector2.Scale(view.size, content.anchorMax - content.anchorMin) + content.sizeDelta;
                var pivot = view.min + Vector2.Scale(view.size, content.anchorMin + Vector2.Scale(content.anchorMax - content.anchorMin, content.pivot)) + content.anchoredPosition;
                var scale = (Vector2)content.localScale;
                cMin = pivot - Vector2.Scale(Vector2.Scale(size, content.pivot), scale);
                cMax = cMin + Vector2.Scale(size, scale);
            }
            else
            {
                var r = content.rect;
                Vector2 a = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMin, r.yMin, 0)));
                Vector2 b = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMax, r.yMax, 0)));
                cMin = Vector2.Min(a, b); cMax = Vector2.Max(a, b);
            }
            var excess = (vMax - vMin) - (cMax - cMin);
            for (int i = 0; i < 2; i++)
                if (excess[i] > 0)
                {
                    var shift = excess[i] * (content.pivot[i] - 0.5f);
                    var center = (cMin[i] + cMax[i]) * 0.5f - shift;
                    var half = (vMax[i] - vMin[i]) * 0.5f;
                    cMin[i] = center - half; cMax[i] = center + half;
                }
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        private float GetNormalizedPosition(int axis)
        {
            Bounds(out var cMin, out var cMax, out var vMin, out var vMax);
            var hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            if (hidden <= 0.001f) return vMin[axis] > cMin[axis] + 0.001f ? 1f : 0f;
            return (vMin[axis] - cMin[axis]) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (content == null) return;
            Bounds(out var cMin, out var cMax, out var vMin, out var vMax);
            var hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            var newMin = vMin[axis] - value * hidden;
            var pos = content.anchoredPosition;
            pos[axis] += newMin - cMin[axis];
            velocity = Vector2.zero;
            if (Mathf.Abs(content.anchoredPosition[axis] - pos[axis]) > 0.01f) { content.anchoredPosition = pos; NotifyIfMoved(); }
        }

        // Offset that brings the content back to cover the view (zero when unrestricted).
        private Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted) return offset;
            Bounds(out var cMin, out var cMax, out var vMin, out var vMax);
            cMin += delta; cMax += delta;
            if (horizontal)
            {
                float minOffset = vMin.x - cMin.x, maxOffset = vMax.x - cMax.x;
                if (minOffset < -0.001f) offset.x = minOffset; else if (maxOffset > 0.001f) offset.x = maxOffset;
            }
            if (vertical)
            {
                float minOffset = vMin.y - cMin.y, maxOffset = vMax.y - cMax.y;
                if (maxOffset > 0.001f) offset.y = maxOffset; else if (minOffset < -0.001f) offset.y = minOffset;
            }
            return offset;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!horizontal) position.x = content.anchoredPosition.x;
            if (!vertical) position.y = content.anchoredPosition.y;
            if (position != content.anchoredPosition) content.anchoredPosition = position;
        }

        private void MoveTo(Vector2 position)
        {
            if (content == null) return;
            // Only Clamped limits a move. When dragged past an edge, Elastic content follows the
            // pointer with no rubber-band resistance, unlike uGUI, which damps the overshoot.
            if (movementType == MovementType.Clamped) position += CalculateOffset(position - content.anchoredPosition);
            SetContentAnchoredPosition(position);
            NotifyIfMoved();
        }

        private void NotifyIfMoved()
        {
            if (content == null || content.anchoredPosition == m_PrevPosition) return;
            m_PrevPosition = content.anchoredPosition;
            // Scrollbar values follow the content, but their size is never set and moving a
            // scrollbar does not move the content. In uGUI, ScrollRect sets the scrollbar sizes
            // and listens to the scrollbars' onValueChanged.
            if (horizontalScrollbar != null) horizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            if (verticalScrollbar != null) verticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            m_PointerStart = eventData.position;
            m_ContentStart = content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            var before = content.anchoredPosition;
            MoveTo(m_ContentStart + (eventData.position - m_PointerStart));
            var dt = Time.deltaTime;
            if (dt > 0) velocity = (content.anchoredPosition - before) / dt;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
            if (!inertia) velocity = Vector2.zero;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            MoveTo(content.anchoredPosition + delta * scrollSensitivity);
        }

        // Inertia decays the velocity; when not dragged the content settles back inside the view.
        protected virtual void LateUpdate()
        {
            if (content == null) return;
            var dt = Time.unscaledDeltaTime;
            if (!m_Dragging)
            {
                var position = content.anchoredPosition;
                if (inertia && velocity != Vector2.zero)
                {
                    position += velocity * dt;
                    var v = velocity * Mathf.Pow(decelerationRate, dt);
                    velocity = v.magnitude < 1f ? Vector2.zero : v;
                }
                var offset = CalculateOffset(position - content.anchoredPosition);
                if (offset != Vector2.zero) velocity = Vector2.zero;
                // elasticity is never read: the whole offset is applied in one frame, so Elastic
                // content snaps back at once instead of springing back over time as in uGUI.
                SetContentAnchoredPosition(position + offset);
            }
            NotifyIfMoved();
        }
    }
}
