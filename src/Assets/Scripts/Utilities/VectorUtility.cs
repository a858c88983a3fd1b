/*
 * Vector2 helpers for aspect ratios, clamping, scaling into a size range, random points, rotation,
 * inertia and turning angles into unit direction vectors.
 */
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{   
    public static class VectorUtility
    {
        public static Vector2 Epsilon => new Vector2(float.Epsilon, float.Epsilon);
        public static Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);
        public static Vector2 CenterPivot => new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Divides both components by their greatest common factor; 1920x1080 has factor 120 and
        /// gives 16x9.
        /// </summary>
        public static Vector2 AspectRatio(this Vector2 v)
        {
            var gcf = MathUtility.GreatestCommonFactor(v.x, v.y);
            return new Vector2(v.x / gcf, v.y / gcf);
        }
        
        public static Vector2 Clamp(this Vector2 v, Vector2 min, Vector2 max)
        {
            v.x = Mathf.Clamp(v.x, min.x, max.x);
            v.y = Mathf.Clamp(v.y, min.y, max.y);
            return v;
        }
        
        /// <summary>
        /// The lower bound is the negated smaller of min and size, and the upper bound is max minus
        /// size unless that exceeds max. For size (100,50), min (0,0) and max (800,600), the
        /// position clamps to (0,0)..(700,550).
        /// </summary>
        public static Vector2 ClampPosition(this Vector2 position, Vector2 size, Vector2 min, Vector2 max)
        {
            var bottomLeft = Vector2.Min(min, size) * -1;
            var topRight = Vector2.Min(max - size, max);
            return position.Clamp(bottomLeft, topRight);
        }

        /// <summary>
        /// Scales both axes by one factor so the larger component lands inside [min, max], keeping
        /// the ratio; (400,200) with max 100 becomes (100,50).
        /// </summary>
        public static Vector2 Fit(this Vector2 v, float min, float max)
        {
            var value = Mathf.Max(v.x, v.y);
            if (value > max) return v * max / value;
            if (value < min) return v * min / value;
            return v;
        }

        public static Vector2 FitX(this Vector2 v, float min, float max)
        {
            if (v.x > max) return v * max / v.x;
            if (v.x < min) return v * min / v.x;
            return v;
        }

        public static Vector2 FitY(this Vector2 v, float min, float max)
        {
            if (v.y > max) return v * max / v.y;
            if (v.y < min) return v * min / v.y;
            return v;
        }

        /// <summary>
        /// Each axis uses its own random fraction, so the point can fall anywhere in the rectangle
        /// spanned by a and b, not only on the line between them.
        /// </summary>
        public static Vector2 Random(Vector2 a, Vector2 b)
        {
            var result = a;
            result.x = Mathf.Lerp(result.x, b.x, UnityEngine.Random.value);
            result.y = Mathf.Lerp(result.y, b.y, UnityEngine.Random.value);
            return result;
        }

        public static Vector2 RoundToInt(this Vector2 v) => Vector2Int.RoundToInt(v);

        public static Vector2 Rotate(this Vector2 v, float deg)
        {
            var sin = Mathf.Sin(deg * Mathf.Deg2Rad);
            var cos = Mathf.Cos(deg * Mathf.Deg2Rad);

            var x = v.x;
            v.x = cos * x - sin * v.y;
            v.y = sin * x + cos * v.y;

            return v;
        }

        /// <summary>
        /// Half of timeToStop times velocity is the distance covered while slowing linearly to zero
        /// over that time.
        /// </summary>
        public static Vector2 Inertia(this Vector2 velocity, float timeToStop)
        {
            return timeToStop / 2f * velocity;
        }
        
        public static Vector2 RadianToPolarCoords(this float radian)
        {
	        return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
        }
        
        public static Vector2 DegreeToPolarCoords(this float degree)
        {
	        return RadianToPolarCoords(degree * Mathf.Deg2Rad);
        }
    }
}
