// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (stubs/Unity): RaycastAll hit-tests the Graphics of the canvases, then asks
// the scene's Physics2DRaycasters (behind the screen-space overlay canvases); PointerDown/PointerMove/PointerUp (stand-in only) play a
// touch as Unity's input module does, for the player and tests.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold { get; set; } = 10;
        readonly Dictionary<int, PointerEventData> _pointers = new Dictionary<int, PointerEventData>();

        protected override void OnEnable() { base.OnEnable(); current = this; }
        protected override void OnDisable() { if (current == this) current = null; base.OnDisable(); }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var depth = 0;
            foreach (var root in PlayerLoop.SceneRoots) Walk(root.transform, null, eventData.position, ref depth, raycastResults);
            raycastResults.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var module in FindObjectsOfType<Physics2DRaycaster>())
                if (module.IsActive()) module.Raycast(eventData, raycastResults);
            for (var i = 0; i < raycastResults.Count; i++) { var r = raycastResults[i]; r.index = i; raycastResults[i] = r; }
        }

        static void Walk(Transform t, BaseRaycaster module, Vector2 p, ref int depth, List<RaycastResult> results)
        {
            var go = t.gameObject;
            if (!go.activeSelf) return;
            var group = go.GetComponent<CanvasGroup>();
            if (group != null && !group.blocksRaycasts) return;
            // A canvas without a GraphicRaycaster gets one added here, so its graphics are
            // hit-tested anyway; in Unity such a canvas takes no UI raycasts.
            if (module == null && go.GetComponent<Canvas>() != null)
            {
                var gr = go.GetComponent<GraphicRaycaster>();
                module = gr != null ? gr : go.AddComponent<GraphicRaycaster>();
            }
            if (module != null && t is RectTransform rt)
            {
                // Tests with no camera, as for a screen-space overlay canvas, whatever the
                // canvas's render mode; Unity's GraphicRaycaster uses the canvas's event camera.
                var inside = RectTransformUtility.RectangleContainsScreenPoint(rt, p, (Camera)null);
                var mask = go.GetComponent<Mask>();
                var rectMask = go.GetComponent<RectMask2D>();
                if (!inside && ((mask != null && mask.enabled) || (rectMask != null && rectMask.enabled))) return;
                var g = go.GetComponent<Graphic>();
                if (g != null && g.enabled)
                {
                    depth++;
                    if (g.raycastTarget && inside)
                        results.Add(new RaycastResult { gameObject = go, module = module, depth = depth, screenPosition = p, worldPosition = new Vector3(p.x, p.y, 0) });
                }
            }
            for (var i = 0; i < t.childCount; i++) Walk(t.GetChild(i), module, p, ref depth, results);
        }

        GameObject Hit(PointerEventData e)
        {
            var hits = new List<RaycastResult>();
            RaycastAll(e, hits);
            e.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default;
            return e.pointerCurrentRaycast.gameObject;
        }

        static List<GameObject> Chain(GameObject go)
        {
            var l = new List<GameObject>();
            for (var t = go == null ? null : go.transform; t != null; t = t.parent) l.Add(t.gameObject);
            return l;
        }

        static void EnterExit(PointerEventData e, GameObject go)
        {
            if (ReferenceEquals(e.pointerEnter, go)) return;
            var prev = Chain(e.pointerEnter);
            var next = Chain(go);
            foreach (var o in prev)
                if (!next.Contains(o)) { ExecuteEvents.Execute(o, e, ExecuteEvents.pointerExitHandler); }
            e.pointerEnter = go;
            foreach (var o in next)
                if (!prev.Contains(o)) { ExecuteEvents.Execute(o, e, ExecuteEvents.pointerEnterHandler); }
        }

        public PointerEventData PointerDown(Vector2 position, int pointerId = 0)
        {
            var e = new PointerEventData(this) { pointerId = pointerId, position = position, pressPosition = position, eligibleForClick = true, useDragThreshold = true };
            _pointers[pointerId] = e;
            var go = Hit(e);
            e.pointerPressRaycast = e.pointerCurrentRaycast;
            EnterExit(e, go);
            // The selected object is left alone, while Unity's input module deselects the current
            // selection on a press elsewhere.
            var press = ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            e.pointerPress = press ?? click;
            e.rawPointerPress = go;
            e.pointerClick = click;
            e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.initializePotentialDrag);
            return e;
        }

        public void PointerMove(Vector2 position, int pointerId = 0)
        {
            if (!_pointers.TryGetValue(pointerId, out var e)) return;
            e.delta = position - e.position;
            e.position = position;
            EnterExit(e, Hit(e));
            if (e.pointerDrag == null) return;
            if (!e.dragging && (!e.useDragThreshold || (position - e.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold))
            {
                ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
                e.dragging = true;
            }
            if (!e.dragging) return;
            if (e.pointerPress != e.pointerDrag)
            {
                ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
                e.eligibleForClick = false;
                e.pointerPress = null;
                e.rawPointerPress = null;
            }
            ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
        }

        public void PointerUp(int pointerId = 0)
        {
            if (!_pointers.Remove(pointerId, out var e)) return;
            var go = Hit(e);
            ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (e.pointerClick != null && e.pointerClick == click && e.eligibleForClick)
                ExecuteEvents.Execute(e.pointerClick, e, ExecuteEvents.pointerClickHandler);
            // No drop event is sent, while Unity's input module runs IDropHandler on the object
            // under the pointer before it ends a drag.
            if (e.dragging) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.endDragHandler);
            e.eligibleForClick = e.dragging = false;
            e.pointerPress = e.rawPointerPress = e.pointerDrag = e.pointerClick = null;
            EnterExit(e, null);
        }
    }
}
