// Stand-in for Unity's UnityEngine.EventSystems.Physics2DRaycaster (stubs/Unity), on the scene's camera: a pointer inside an active
// CircleCollider2D's radius around its object's position hits that object (the camera sees the overlay canvas's pixels as world units).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class Physics2DRaycaster : BaseRaycaster
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (var c in FindObjectsOfType<CircleCollider2D>())
                if (c.enabled && ((Vector2)c.transform.position - eventData.position).magnitude <= c.radius)
                    resultAppendList.Add(new RaycastResult { gameObject = c.gameObject, module = this, screenPosition = eventData.position, worldPosition = c.transform.position });
        }
    }
}
