/*
 * Routes LeanTouch input to UI objects that carry an ILeanTouchHandler component. On finger down
 * it raycasts the event system at the finger's screen position, sorts hits front to back and
 * stores the first handler found on the finger, noting whether it came from the topmost hit. On
 * each gesture, fingers are grouped by stored handler: one finger gives OnFingerUpdate, two or
 * more give OnGestureUpdate with a combined state.
 */
using System;
using System.Collections.Generic;
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;


namespace BraviLor.Scripts.Utilities.LeanTouchHelpers
{
    public class UITouchManager
    {
        private readonly EventSystem _eventSystem;

	    /// <summary>
	    /// Caches the event system current at construction; GetTriggerHandler raycasts through it,
	    /// so one must exist before an instance is made.
	    /// </summary>
	    public UITouchManager()
	    {
		    _eventSystem = EventSystem.current;
		    LeanTouch.OnFingerDown += OnFingerDown;
		    LeanTouch.OnGesture += OnGesture;
        }

	    ~UITouchManager()
	    {
		    LeanTouch.OnFingerDown -= OnFingerDown;
		    LeanTouch.OnGesture -= OnGesture;
	    }
        
        /// <summary>
        /// Sorts hits front to back by higher sorting layer, then higher sorting order, then
        /// greater depth under one root canvas, then nearer distance, then lower index. For
        /// example, two hits on one canvas with depths 3 and 5 put the depth-5 hit first.
        /// </summary>
        private static int DefaultRaycastComparer(RaycastResult lhs, RaycastResult rhs)
        {
            if (lhs.sortingLayer != rhs.sortingLayer)
            {
                // Uses the layer value to properly compare the relative order of the layers.
                var rid = SortingLayer.GetLayerValueFromID(rhs.sortingLayer);
                var lid = SortingLayer.GetLayerValueFromID(lhs.sortingLayer);

                return rid.CompareTo(lid);
            }

            if (lhs.sortingOrder != rhs.sortingOrder)
                return rhs.sortingOrder.CompareTo(lhs.sortingOrder);

            // comparing depth only makes sense if the two raycast results have the same root canvas (case 912396)
            if (lhs.depth != rhs.depth && lhs.module.rootRaycaster == rhs.module.rootRaycaster)
                return rhs.depth.CompareTo(lhs.depth);

            if (Math.Abs(lhs.distance - rhs.distance) >= float.Epsilon)
                return lhs.distance.CompareTo(rhs.distance);

            return lhs.index.CompareTo(rhs.index);
        }
        
        private static readonly Comparison<RaycastResult> RaycastComparer = DefaultRaycastComparer;
        
        private void OnFingerDown(LeanFinger finger)
        {
	        if (GetTriggerHandler(finger, out var handler))
	        {
		        finger.TriggeredHandler = handler;
	        }
        }
        
        private void OnGesture(List<LeanFinger> fingers)
        {
	        var groupGesturesByHandlers = GroupGesturesByHandlers(fingers);
            
	        foreach (var (handler, handlerFingers) in groupGesturesByHandlers)
	        {
		        // A handler with a single finger gets a finger update rather than a gesture. The
		        // list is never empty, because GroupGesturesByHandlers creates a list only when it
		        // adds a finger.
		        if (handlerFingers.Count < 2)
		        {
			        var finger = handlerFingers[0];
			        var state = GetFingerState(finger);
			        finger.TriggeredHandler?.OnFingerUpdate(finger, state);
		        }
		        else
		        {
			        var state = GetGestureState(handlerFingers);
			        handler.OnGestureUpdate(handlerFingers, state);
		        }
	        }
        }

        private static Dictionary<ILeanTouchHandler, List<LeanFinger>> GroupGesturesByHandlers(List<LeanFinger> fingers)
        {
	        var groupGesturesByHandlers = new Dictionary<ILeanTouchHandler, List<LeanFinger>>();
	        
	        foreach (var finger in fingers)
	        {
		        var handler = finger.TriggeredHandler;
		        if (handler == null)
		        {
			        continue;
		        }

		        if (!groupGesturesByHandlers.TryGetValue(handler, out var list))
		        {
			        list = new List<LeanFinger>(1);
			        groupGesturesByHandlers.Add(handler, list);
		        }

		        list.Add(finger);
	        }

	        return groupGesturesByHandlers;
        }

        /// <summary>
        /// Returns the first non-Active state, so a gesture reports Start or End as soon as any one
        /// finger goes down or up; all-active fingers give Active.
        /// </summary>
        private static ILeanTouchHandler.State GetGestureState(List<LeanFinger> gestureFingers)
        {
	        var state = ILeanTouchHandler.State.Active;
            
	        foreach (var finger in gestureFingers)
	        {
		        state = GetFingerState(finger);

		        if (state != ILeanTouchHandler.State.Active)
		        {
			        return state;
		        }
	        }

	        return state;
        }

        private static ILeanTouchHandler.State GetFingerState(LeanFinger finger) =>
	        finger.Down
		        ? ILeanTouchHandler.State.Start
		        : finger.Up
			        ? ILeanTouchHandler.State.End
			        : ILeanTouchHandler.State.Active;

        /// <summary>
        /// A handler on the topmost hit sets BubbleUps false, and one found on a lower hit sets it
        /// true. No hits, or no handler on any hit, returns false.
        /// </summary>
        private bool GetTriggerHandler(LeanFinger finger, out ILeanTouchHandler handler)
        {
	        var raycastResult = new List<RaycastResult>();
	        var pointerEventData = new PointerEventData(EventSystem.current)
	        {
		        position = finger.ScreenPosition
	        };
	        _eventSystem.RaycastAll(pointerEventData, raycastResult);

	        if (raycastResult.Count == 0)
	        {
		        handler = null;
		        return false;
	        }

	        raycastResult.Sort(RaycastComparer);

	        raycastResult[0].gameObject.TryGetComponent(out handler);

	        if (handler != null)
	        {
		        finger.BubbleUps = false;
		        return true;
	        }

	        for (var i = 1; i < raycastResult.Count; i++)
	        {
		        raycastResult[i].gameObject.TryGetComponent(out handler);

		        if (handler != null)
		        {
			        finger.BubbleUps = true;
			        return true;
		        }
	        }

	        return false;
        }
    }
}
