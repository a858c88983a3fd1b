// The stand-in for the touch screen: a touch goes to the EventSystem (pointer events as Unity's input module sends them)
// and to Lean Touch (fingers), frame by frame.
using System;
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BraviLor.Player
{
    public static class Touch
    {
        public static Action<int> Frames = n => { for (var i = 0; i < n; i++) PlayerLoop.Frame(); };

        public static string Path(GameObject go)
        {
            if (go == null) return "nothing";
            var path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path.Replace("(Clone)", "");
        }

        // returns the path of the object the touch went down on
        public static string Tap(Vector2 p) => Drag(p, Vector2.zero, 0);

        public static string Drag(Vector2 p, Vector2 by, int steps = 12)
        {
            var hit = Path(EventSystem.current.PointerDown(p).rawPointerPress);
            LeanTouch.PressFinger(0, p);
            Frames(steps == 0 ? 3 : 1);
            void Move(Vector2 to) { EventSystem.current.PointerMove(to); LeanTouch.MoveFinger(0, to); Frames(1); }
            // as a finger does, the first move just crosses the drag threshold, where Unity begins a drag
            if (steps > 0) Move(p + by * Mathf.Min(1, EventSystem.current.pixelDragThreshold / by.magnitude));
            for (var i = 1; i <= steps; i++) Move(p + by * i / steps);
            if (steps > 0) EventSystem.current.PointerMove(p + by);
            EventSystem.current.PointerUp();
            LeanTouch.ReleaseFinger(0);
            Frames(2);
            return hit;
        }

        // two fingers around centre, radius apart, moved by, spread by scale and turned by degrees
        public static void Gesture(Vector2 centre, float radius, Vector2 by, float scale, float degrees, int steps = 20)
        {
            Vector2 At(int finger, float t)
            {
                var a = (degrees * t + finger * 180) * Mathf.Deg2Rad;
                return centre + by * t + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius * (1 + (scale - 1) * t);
            }
            for (var i = 0; i <= steps; i++)
            {
                for (var f = 0; f < 2; f++)
                    if (i == 0) LeanTouch.PressFinger(f, At(f, 0)); else LeanTouch.MoveFinger(f, At(f, i / (float)steps));
                Frames(1);
            }
            LeanTouch.ReleaseFinger(0);
            LeanTouch.ReleaseFinger(1);
            Frames(2);
        }
    }
}
