// Stand-in for Lean Touch (Lean.Touch): fingers come from the stand-in input calls (PressFinger/MoveFinger/ReleaseFinger) and are processed on UnityEngine.PlayerLoop.EarlyUpdate.
using System;
using System.Collections.Generic;
using BraviLor.Scripts.Utilities.LeanTouchHelpers;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public int Index;
        public float Age;
        public bool Set, LastSet;
        public Vector2 StartScreenPosition, LastScreenPosition, ScreenPosition;
        public ILeanTouchHandler TriggeredHandler;
        public bool BubbleUps;

        public bool Down => Set && !LastSet;
        public bool Up => !Set && LastSet;
        public Vector2 ScreenDelta => ScreenPosition - LastScreenPosition;

        // Signed change (counter-clockwise positive) of this finger's angle around the reference points, as Lean's.
        public float GetDeltaRadians(Vector2 referencePoint, Vector2 lastReferencePoint)
        {
            Vector2 a = LastScreenPosition - lastReferencePoint, b = ScreenPosition - referencePoint;
            return Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y);
        }
    }

    public class LeanTouch : MonoBehaviour
    {
        public static List<LeanFinger> Fingers = new();
        public static event Action<LeanFinger> OnFingerDown, OnFingerUp, OnFingerTap;
        public static event Action<List<LeanFinger>> OnGesture;

        const float TapThreshold = 0.5f, TapDistance = 10f;

        class Raw { public Vector2 Position; public bool Pressed, Fresh; }
        static readonly SortedDictionary<int, Raw> s_raw = new();

        // Stand-in input (the player and tests): a finger pressed, moved, released; seen by Lean in the next frame.
        public static void PressFinger(int index, Vector2 screenPosition)
        {
            Hook();
            s_raw[index] = new Raw { Position = screenPosition, Pressed = true, Fresh = true };
        }

        public static void MoveFinger(int index, Vector2 screenPosition)
        {
            Hook();
            if (s_raw.TryGetValue(index, out var r)) r.Position = screenPosition;
        }

        public static void ReleaseFinger(int index)
        {
            Hook();
            if (s_raw.TryGetValue(index, out var r)) r.Pressed = false;
        }

        static void Hook()
        {
            PlayerLoop.EarlyUpdate -= Tick;
            PlayerLoop.EarlyUpdate += Tick;
        }

        static void Tick()
        {
            Fingers.RemoveAll(f => f.Up);
            foreach (var f in Fingers) { f.LastSet = f.Set; f.LastScreenPosition = f.ScreenPosition; f.Age += Time.deltaTime; }
            foreach (var (index, raw) in new List<KeyValuePair<int, Raw>>(s_raw))
            {
                var f = Fingers.Find(x => x.Index == index);
                if (f == null)
                {
                    if (!raw.Fresh) { s_raw.Remove(index); continue; }
                    Fingers.Add(new LeanFinger { Index = index, Set = true, StartScreenPosition = raw.Position, LastScreenPosition = raw.Position, ScreenPosition = raw.Position });
                }
                else
                {
                    f.ScreenPosition = raw.Position;
                    f.Set = raw.Pressed;
                    if (!raw.Pressed) s_raw.Remove(index);
                }
                raw.Fresh = false;
            }
            foreach (var f in Fingers.ToArray())
            {
                if (f.Down) Raise(() => OnFingerDown?.Invoke(f));
                if (!f.Up) continue;
                if (f.Age < TapThreshold && (f.ScreenPosition - f.StartScreenPosition).magnitude < TapDistance) Raise(() => OnFingerTap?.Invoke(f));
                Raise(() => OnFingerUp?.Invoke(f));
            }
            if (Fingers.Count > 0) Raise(() => OnGesture?.Invoke(new List<LeanFinger>(Fingers)));
        }

        static void Raise(Action a)
        {
            // Each handler's exception is caught and logged here, so later events in the same tick
            // still run; Lean Touch invokes its events directly.
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class LeanGesture
    {
        public static Vector2 GetScreenCenter(List<LeanFinger> fingers) => Average(fingers, f => f.ScreenPosition);
        public static Vector2 GetLastScreenCenter(List<LeanFinger> fingers) => Average(fingers, f => f.LastScreenPosition);
        public static Vector2 GetScreenDelta(List<LeanFinger> fingers) => Average(fingers, f => f.ScreenDelta);

        /// <summary>
        /// wheelSensitivity is ignored in this stub; Lean Touch uses it to turn the mouse wheel
        /// into a pinch scale.
        /// </summary>
        public static float GetPinchScale(List<LeanFinger> fingers, float wheelSensitivity = 0f)
        {
            Vector2 c = GetScreenCenter(fingers), lc = GetLastScreenCenter(fingers);
            float d = 0, ld = 0;
            foreach (var f in fingers) { d += (f.ScreenPosition - c).magnitude; ld += (f.LastScreenPosition - lc).magnitude; }
            return ld > 0 ? d / ld : 1f;
        }

        public static float GetTwistDegrees(List<LeanFinger> fingers)
        {
            Vector2 c = GetScreenCenter(fingers), lc = GetLastScreenCenter(fingers);
            var total = 0f;
            foreach (var f in fingers) total += f.GetDeltaRadians(c, lc);
            return fingers.Count > 0 ? total / fingers.Count * Mathf.Rad2Deg : 0f;
        }

        static Vector2 Average(List<LeanFinger> fingers, Func<LeanFinger, Vector2> get)
        {
            var sum = Vector2.zero;
            foreach (var f in fingers) sum += get(f);
            return fingers.Count > 0 ? sum / fingers.Count : sum;
        }
    }
}
