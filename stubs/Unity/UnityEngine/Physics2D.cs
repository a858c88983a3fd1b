// Stand-in for Unity's UnityEngine.Collider2D and CircleCollider2D (stubs/Unity): keep the values set on them; the EventSystem's
// Physics2DRaycaster hits a circle collider.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }
}
