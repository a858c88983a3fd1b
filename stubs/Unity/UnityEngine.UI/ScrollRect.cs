// Stand-in for Unity's UnityEngine.UI.ScrollRect, ICanvasElement, CanvasUpdate and CanvasUpdateRegistry (stubs/Unity):
// dragging moves the content, kept inside the view; an element registered for rebuild gets Rebuild(PostLayout) after the frame's Update.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement { void Rebuild(CanvasUpdate executing); }

    public class CanvasUpdateRegistry
    {
        static readonly List<ICanvasElement> s_Layout = new List<ICanvasElement>();

        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            if (s_Layout.Contains(element)) return;
            s_Layout.Add(element);
            PlayerLoop.Updating -= PerformUpdate;
            PlayerLoop.Updating += PerformUpdate;
        }

        static void PerformUpdate()
        {
            var queue = s_Layout.ToArray();
            s_Layout.Clear();
            foreach (var e in queue)
            {
                if (e is Object o && o == null) continue;
                // Only the PostLayout pass runs here, once after the frame's Update; Unity calls
                // Rebuild for Prelayout, Layout and PostLayout in turn before canvases render.
                try { e.Rebuild(CanvasUpdate.PostLayout); }
                catch (Exception x) { Debug.LogException(x); }
            }
        }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, ICanvasElement
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public Vector2 velocity { get; set; }

        protected Vector2 m_ContentStartPosition = Vector2.zero;
        protected Bounds m_ContentBounds;
        Vector2 m_PointerStartLocalCursor;
        bool m_Dragging;

        protected RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

        protected override void OnEnable()
        {
            base.OnEnable();
            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
        }

        /// <summary>
        /// Empty here; Unity's PostLayout rebuild updates the view and content bounds and the
        /// scrollbars.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing) { }

        /// <summary>
        /// Empty here, so velocity, inertia, elasticity and decelerationRate have no effect; Unity
        /// moves the content by them each frame.
        /// </summary>
        protected virtual void LateUpdate() { }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, (Camera)null, out m_PointerStartLocalCursor);
            m_ContentStartPosition = content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, (Camera)null, out var local)) return;
            var position = m_ContentStartPosition + (local - m_PointerStartLocalCursor);
            // Elastic clamps fully here, like Clamped; Unity lets elastic content overshoot the
            // view by a damped amount during a drag.
            if (movementType != MovementType.Unrestricted) position += Offset(position - content.anchoredPosition);
            if (!horizontal) position.x = content.anchoredPosition.x;
            if (!vertical) position.y = content.anchoredPosition.y;
            content.anchoredPosition = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData) => m_Dragging = false;

        Vector2 Offset(Vector2 delta)
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            var m = viewRect.worldToLocalMatrix;
            Vector3 min = m.MultiplyPoint3x4(corners[0]), max = min;
            for (var i = 1; i < 4; i++) { var v = m.MultiplyPoint3x4(corners[i]); min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var view = viewRect.rect;
            return new Vector2(
                horizontal ? Axis(min.x + delta.x, max.x + delta.x, view.xMin, view.xMax, content.pivot.x, false) : 0,
                vertical ? Axis(min.y + delta.y, max.y + delta.y, view.yMin, view.yMax, content.pivot.y, true) : 0);
        }

        static float Axis(float min, float max, float vMin, float vMax, float pivot, bool yAxis)
        {
            float size = vMax - vMin, excess = size - (max - min);
            if (excess > 0)
            {
                var c = (min + max) / 2 - excess * (pivot - 0.5f);
                min = c - size / 2;
                max = c + size / 2;
            }
            float maxOffset = vMax - max, minOffset = vMin - min;
            if (yAxis) return maxOffset > 0.001f ? maxOffset : minOffset < -0.001f ? minOffset : 0;
            return minOffset < -0.001f ? minOffset : maxOffset > 0.001f ? maxOffset : 0;
        }
    }
}
