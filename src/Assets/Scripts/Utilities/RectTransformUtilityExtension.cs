/*
 * Extensions for moving a RectTransform's pivot in place and for angle arithmetic in degrees.
 */
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class RectTransformUtilityExtension
    {
        /// <summary>
        /// Keeps the rect where it is on screen: the pivot change is scaled by rect size and local
        /// scale, rotated, then taken off the local position.
        /// </summary>
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            Vector2 offset = rectTransform.pivot - pivot;
            offset.Scale(rectTransform.rect.size);
            offset.Scale(rectTransform.localScale);
            offset = rectTransform.rotation * offset;
            rectTransform.pivot = pivot;
            rectTransform.localPosition -= (Vector3)offset;
        }

        public static float ClosestDestinationDegrees(this float destinationAngle, float currentAngle) =>
            (currentAngle - destinationAngle) switch
            {
                > 180f => destinationAngle + 360f,
                < -180f => destinationAngle - 360f,
                _ => destinationAngle
            };

        /// <summary>
        /// Rounds to the nearest multiple; the double modulo keeps the remainder positive, so -100
        /// with 90 gives remainder 80 and snaps up to -90.
        /// </summary>
        public static float SnapAngle(this float angle, float snapDegrees = 90f)
        {
            var remainder = (angle % snapDegrees + snapDegrees) % snapDegrees;
            if (remainder > snapDegrees * 0.5f) // snap up
            {
                return angle + snapDegrees - remainder;
            }

            // snap down
            return angle - remainder;
        }
    }
}
