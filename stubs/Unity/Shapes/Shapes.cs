// Stand-in for the Shapes library (namespace Shapes; stubs/Unity): shape components that keep the values set on them; nothing is drawn.
using UnityEngine;

namespace Shapes
{
    public abstract class ShapeRenderer : MonoBehaviour
    {
        public Color Color { get; set; } = Color.white;
    }

    public class Disc : ShapeRenderer
    {
        public float Radius { get; set; } = 1f;
        public float Thickness { get; set; } = 0.5f;
        public float AngRadiansStart { get; set; }
        public float AngRadiansEnd { get; set; } = Mathf.PI * 2;
    }

    public class Line : ShapeRenderer
    {
        public Vector3 Start { get; set; }
        public Vector3 End { get; set; } = Vector3.right;
    }
}
