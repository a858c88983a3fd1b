using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// Extended version of Unity's built-in ScrollRect script.
/// Unity native functionality should be kept as intact as possible, therefore all new API should be added through extensions.
/// Added extended functionality:
/// - Paged view. Scrolling through a list of ScrollRect.content elements, UI horizontal (or vertical) group is recommended to be used for Content object.

namespace BraviLor.Scripts.Views
{
    /// <summary>
    /// Paged ScrollRect. Content follows the pointer while dragging; on release snappedIndex moves
    /// at most one page and LateUpdate eases the content to that page. pages must hold at least one
    /// entry whenever snappedIndex is read.
    /// </summary>
    public class ContainerScrollRect<T> : ScrollRect where T : ScrollPage
    {
        [HideInInspector] 
        public int snappedIndex;

        private Vector2 _pointerStartPosition;
        private readonly Vector3[] _corners = new Vector3[4];

        private Vector2 _prevPosition;

        private Vector2 _snapPosition;

        private bool _dragging;

        [HideInInspector]
        public List<T> pages = new();
        public bool draggingEnabled = true;

        public System.Action OnPageChanged;

        private Bounds ViewBounds => new(viewRect.rect.center, viewRect.rect.size);
        
        // Override to alter or add to the code that runs when the current page changes.
        protected virtual void OnPageChange(int pageIndex)
        {
            OnPageChanged?.Invoke();
        }

        public override void Rebuild(CanvasUpdate executing)
        {
            // Always force the layout group to update its position immediately on rebuild call, it means that pages should be setup in the action that triggers the rebuild.
            LayoutRebuilder.ForceRebuildLayoutImmediate(content);
            UpdateBounds();

            // Force a move to the snapped position
            _snapPosition = pages[snappedIndex].rectTransform.anchoredPosition;
            // pages[snappedIndex] throws if pages is empty or the index is out of range, so pages
            // must be filled before a rebuild runs.
            content.anchoredPosition += CalculateOffset(_snapPosition);

            _prevPosition = content.anchoredPosition;
        }

        protected virtual void SnapToPage(int pageIndex)
        {
            // Only snap this ScrollRect if we are NOT snapped on the right page
            if (pageIndex == snappedIndex) return;
            // Only the target is set here; LateUpdate moves the content toward _snapPosition over
            // the following frames.
            snappedIndex = pageIndex;
            _snapPosition = pages[pageIndex].rectTransform.anchoredPosition;
            OnPageChange(pageIndex);
        }

        // Overriding LateUpdate for a paged ScrollRect, so we can set content offsets to force the correct page.
        protected override void LateUpdate()
        {
            // Unscaled time keeps snapping alive when Time.timeScale is 0. The deltaTime > 0 check
            // also prevents division by zero in the velocity estimate.
            var deltaTime = Time.unscaledDeltaTime;
            var offset = CalculateOffset(_snapPosition);
            if (deltaTime > 0)
            {
                // While not dragging, the content eases toward the snap target each frame until
                // both the offset and the velocity are zero.
                if (!_dragging && (offset != Vector2.zero || velocity != Vector2.zero))
                {
                    var position = content.anchoredPosition;
                    for (var axis = 0; axis < 2; axis++)
                    {
                        position = HandleElasticRelease(offset, axis, position, deltaTime);
                    }

                    SetContentAnchoredPosition(position);
                }

                if (_dragging && inertia)
                {
                    // At 60 fps, deltaTime * 10 is about 0.167, so each frame moves velocity
                    // roughly 17% toward the measured per-second speed.
                    var newVelocity = (content.anchoredPosition - _prevPosition) / deltaTime;
                    velocity = Vector3.Lerp(velocity, newVelocity, deltaTime * 10);
                }
            }

            // Recorded every frame, including zero-delta frames, so the next velocity sample
            // covers exactly one frame of movement.
            _prevPosition = content.anchoredPosition;
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            // With dragging disabled, _dragging stays false, so OnDrag and OnEndDrag return early
            // as well.
            if (!draggingEnabled) return;

            // UpdateBounds calculates bounds and sets the viewport size, call it once before dragging so we start out with the correct settings.
            UpdateBounds();

            // Record the initial mouse position on pointer.
            _pointerStartPosition = Vector2.zero;
            // Stored in viewRect local space, the same space as localCursor in OnDrag, so their
            // difference is the drag distance.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, Camera.main, out _pointerStartPosition);

            // Constant used for taking ScrollRect offsets into account.
            m_ContentStartPosition = content.anchoredPosition;

            _dragging = true;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (!_dragging) return;

            Vector2 localCursor;

            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, Camera.main, out localCursor))
                return;

            UpdateBounds();

            var pointerDelta = localCursor - _pointerStartPosition;
            var position = m_ContentStartPosition + pointerDelta;

            // Offset to get content into place in the view.
            var offset = CalculateOffset(position - content.anchoredPosition + _snapPosition);
            position += offset;
            if (movementType == MovementType.Elastic)
            {
                // On elastic movement, overshoot past the content edge is partly kept, as
                // RubberDelta works out.
                position = HandleElasticDragging(offset, position);
            }

            SetContentAnchoredPosition(position);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (!_dragging) return;

            _dragging = false;
            
            // DragToPageHorizontally assigns snappedIndex directly, so the change callback is
            // raised here, and only when the page actually changed.
            var currentIndex = snappedIndex;
            DragToPageHorizontally();
            if (currentIndex != snappedIndex) OnPageChange(snappedIndex);
        }

        // Work out which page or tab we are nearest to based on how far the user has dragged.
        private void DragToPageHorizontally()
        {
            // A positive x means the content moved left, toward the next page.
            var moveVector = m_ContentStartPosition - content.anchoredPosition;
            // extents.x is half the view width, so the threshold is a quarter of the width. An
            // 800-wide view needs a 200-unit drag.
            var pageSizeThreshold = ViewBounds.extents.x * 0.5f; // Need to scroll 50% to proceed to the next page
            if (moveVector.x > pageSizeThreshold) // Went ahead threshold, go to next page
            {
                // A single drag changes the page by at most one, however far it goes.
                snappedIndex++;
            }
            else if (moveVector.x < -pageSizeThreshold) // Went behind threshold, go back to previous page
            {
                snappedIndex--;
            }
            
            // And finally snap and clamp inside pages range
            snappedIndex = Mathf.Clamp(snappedIndex, 0, pages.Count - 1);
            // This relies on at least one page. With an empty list the clamp yields -1 and the
            // indexer throws.
            _snapPosition = pages[snappedIndex].rectTransform.anchoredPosition;
        }

        private Vector2 HandleElasticDragging(Vector2 offset, Vector2 position)
        {
            // Subtracting RubberDelta from the corrected position lets part of the overshoot show.
            // For a 100-unit overshoot on an 800-unit view, about 51 units remain visible.
            if (offset.x != 0) position.x -= RubberDelta(offset.x, ViewBounds.size.x);
            if (offset.y != 0) position.y -= RubberDelta(offset.y, ViewBounds.size.y);
            return position;
        }

        private Vector2 HandleElasticRelease(Vector2 offset, int axis, Vector2 position, float deltaTime)
        {
            if (movementType == MovementType.Elastic && offset[axis] != 0)
            {
                var vel = velocity[axis];
                var elasticity = this.elasticity;
                var content = this.content.anchoredPosition;
                // SmoothDamps toward the corrected position, with elasticity as the smoothing time
                // and no speed cap.
                position[axis] = Mathf.SmoothDamp(content[axis], content[axis] + offset[axis], ref vel, elasticity, float.PositiveInfinity, deltaTime);
                if (Mathf.Abs(vel) < 1) vel = 0; // Fix for case 758738 (Code adapted from ScrollRect core library)
                velocity = axis == 0 ? new Vector2(vel, velocity.y) : new Vector2(velocity.x, vel);
            }
            else if (inertia)
            {
                // Velocity keeps decelerationRate of itself per second. At a rate of 0.135, one
                // second leaves 13.5% of the starting speed.
                var newVelocity = velocity[axis] * Mathf.Pow(decelerationRate, deltaTime);
                velocity = axis == 0 ? new Vector2(newVelocity, velocity.y) : new Vector2(velocity.x, newVelocity);
                if (Mathf.Abs(velocity[axis]) < 1) velocity = axis == 0 ? new Vector2(0, velocity.y) : new Vector2(velocity.x, 0); // Fix for case 758738 (Code adapted from ScrollRect core library)
                position[axis] += velocity[axis] * deltaTime;
            }
            else
            {
                // With no elasticity correction and no inertia, motion on this axis stops at once.
                velocity = axis == 0 ? new Vector2(0, velocity.y) : new Vector2(velocity.x, 0);
            }

            return position;
        }

        private static float RubberDelta(float overStretching, float viewSize)
        {
            // Grows toward viewSize but never reaches it as the overstretch increases. With 100
            // over on an 800 view: 1 - 1/1.06875 = 0.0643, times 800 gives about 51.5.
            return (1 - 1 / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1)) * viewSize * Mathf.Sign(overStretching);
        }

        private Vector2 CalculateOffset(Vector2 delta)
        {
            return InternalCalculateOffset(ViewBounds, m_ContentBounds, horizontal, vertical, delta);
        }

        // We need to override the built-in ScrollRect InternalCalculateOffset method with our own that will take into account viewport offsets.
        private static Vector2 InternalCalculateOffset(Bounds viewBounds, Bounds contentBounds, bool horizontal, bool vertical, Vector2 delta)
        {
            var offset = Vector2.zero;
            var min = contentBounds.min;
            var max = contentBounds.max;

            // Snap horizontally wherever the page is from left to Center anchor
            if (horizontal)
            {
                // delta shifts the content bounds first, so the offset is measured for where the
                // content would be after the move.
                min.x += delta.x;
                max.x += delta.x;

                var maxDiff = viewBounds.max.x - max.x;
                var minDiff = viewBounds.min.x - min.x;
                // The left edge is checked before the right, and the top before the bottom. The
                // epsilon keeps float noise from producing a nonzero offset that would keep
                // LateUpdate moving.
                if (minDiff < -float.Epsilon) offset.x = minDiff;
                else if (maxDiff > float.Epsilon) offset.x = maxDiff;
            }

            // Snap vertically from top to bottom on Vertical anchor
            if (vertical)
            {
                min.y += delta.y;
                max.y += delta.y;

                var maxDiff = viewBounds.max.y - max.y;
                var minDiff = viewBounds.min.y - min.y;

                if (maxDiff > float.Epsilon) offset.y = maxDiff;
                else if (minDiff < -float.Epsilon) offset.y = minDiff;
            }

            return offset;
        }

        private void SetContentAnchoredPosition(Vector2 position)
        {
            // A locked axis keeps its current coordinate.
            if (!horizontal) position.x = content.anchoredPosition.x;
            if (!vertical) position.y = content.anchoredPosition.y;

            // Bounds are recomputed only on a real change, which avoids extra work on idle frames.
            if (position != content.anchoredPosition)
            {
                content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        private void UpdateBounds()
        {
            m_ContentBounds = GetBounds();

            var contentSize = m_ContentBounds.size;
            var contentPos = m_ContentBounds.center;

            //adjust our content bounds according to content pivot
            var contentPivot = content.pivot;
            // Content smaller than the view is treated as view-sized and shifted by its pivot. A
            // 600-wide content in an 800 view with pivot x 0 has 200 excess, so its centre moves
            // by +100 and its size becomes 800.
            AdjustBounds(ViewBounds, contentPivot, ref contentSize, ref contentPos);

            m_ContentBounds.size = contentSize;
            m_ContentBounds.center = contentPos;
        }

        //method to adjust content bounds according to content pivot
        private static void AdjustBounds(Bounds viewBounds, Vector2 contentPivot, ref Vector3 contentSize, ref Vector3 contentPos)
        {
            var excess = viewBounds.size - contentSize;
            if (excess.x > 0)
            {
                contentPos.x -= excess.x * (contentPivot.x - 0.5f);
                contentSize.x = viewBounds.size.x;
            }

            if (!(excess.y > 0))
                return;

            contentPos.y -= excess.y * (contentPivot.y - 0.5f);
            contentSize.y = viewBounds.size.y;
        }

        //Method to get View and content bounds...
        private Bounds GetBounds()
        {
            // The corner array is reused so no array is allocated per call.
            content.GetWorldCorners(_corners);
            var viewWorldToLocalMatrix = viewRect.worldToLocalMatrix;
            return InternalGetBounds(_corners, ref viewWorldToLocalMatrix);
        }

        // Implement our own InternalGetBounds method so that we calculate correct content bounds in the visible center of the visible rect.
        // P.S. This isn't a full replacement of InternalGetBounds, as we just need it to get the content area we want to snap in place.
        private static Bounds InternalGetBounds(IReadOnlyList<Vector3> corners, ref Matrix4x4 viewWorldToLocalMatrix)
        {
            // Starting from the extremes lets the first corner set both the min and the max.
            var vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            // Loop for calculating content bounds, nothing fancy going on here, this is the same loop as ScrollRect::InternalGetBounds, however I removed some weirdness.
            for (var j = 0; j < 4; j++)
            {
                var v = viewWorldToLocalMatrix.MultiplyPoint3x4(corners[j]);
                vMin = Vector3.Min(v, vMin);
                vMax = Vector3.Max(v, vMax);
            }

            // Setting up our return object.
            var bounds = new Bounds(vMin, Vector3.zero);
            // A zero-size box at the min, expanded to the max, spans exactly the transformed
            // corners.
            bounds.Encapsulate(vMax);

            // return it
            return bounds;
        }
    }
}
