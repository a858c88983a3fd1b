/*
 * Draws a plus-shaped marker in the world XY plane through Debug.DrawLine, which shows only in
 * views where debug lines are visible.
 */
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class DebugUtility
    {
        public static void DrawCrosshairOnPoint(Vector3 point, float radius, Color color = default)
        {
            
            // A colour passed as (0,0,0,0), or no colour at all, is drawn green.
            if (color == default)
                color = Color.green;

            // Each arm reaches half the radius, so each bar is one radius long. For radius 2 each
            // bar spans 1 unit on either side of the point.
            float sizeOfCoss = radius/2;
            
            Vector3 start = point + Vector3.left * sizeOfCoss;
            Vector3 end = point + Vector3.right * sizeOfCoss;
            Debug.DrawLine(start, end, color);
            
            start = point + Vector3.up * sizeOfCoss;
            end = point + Vector3.down * sizeOfCoss;
            Debug.DrawLine(start, end, color);
        }
    }
}
