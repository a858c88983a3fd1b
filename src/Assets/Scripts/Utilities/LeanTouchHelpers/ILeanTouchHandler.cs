/*
 * A contract for receiving single-finger and multi-finger gesture updates from Lean Touch, each
 * tagged with a phase; Start, End and Pressed are aliases of Down and Up.
 */
using System.Collections.Generic;
using Lean.Touch;

namespace BraviLor.Scripts.Utilities.LeanTouchHelpers
{
    public interface ILeanTouchHandler
    {
        enum State
        {
            Down,
            Active,
            Up,
            Start = Down,
            End = Up,
            Pressed = Down
        }

        void OnFingerUpdate(LeanFinger finger, State state);
        void OnGestureUpdate(List<LeanFinger> fingers, State state);
    }
}
