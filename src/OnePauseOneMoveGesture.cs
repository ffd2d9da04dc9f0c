/*
 * On each touch move with exactly two touches, raises the state event when exactly one of them is
 * moving. The event is placed at the still point and carries the distance and direction to the
 * moving one.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// dectection of two touch, one is nearly pause, another is moving
    /// </summary>
    public sealed class OnePauseOneMoveGesture : DurativeGesture
    {
        public OnePauseOneMoveGesture()
            : base( TouchEvent.OnePauseOneMoveEvent )
        {
        }
       
        /// <summary>
        /// override.for handling touch move event
        /// </summary>
        public override void TouchMoveHandler(TouchEventArgs e)
        {
            if (Manager.TouchIDs.Count == 2)
            {
                var blobA = Manager.GetBlobInfo(Manager.TouchIDs[0]);
                var blobB = Manager.GetBlobInfo(Manager.TouchIDs[1]);
                // Differs only when one point moves and the other does not; both moving or both
                // still raise nothing.
                if (blobA.IsMoving != blobB.IsMoving)
                {
                    Point nearlyPausePoint = blobA.IsMoving ? blobB.Center : blobA.Center;
                    Point movingPoint = blobA.IsMoving ? blobA.Center : blobB.Center;
                    double centerDist = Point.Subtract(blobB.Center, blobA.Center).Length;
                    double angle = Math.Atan2(movingPoint.Y - nearlyPausePoint.Y, movingPoint.X - nearlyPausePoint.X);
                    // Coordinates are truncated to integers; the angle is in radians, from the
                    // still point toward the moving one.
                    GestureEventArgs args = new GestureEventArgs(GestureEvent, (int)nearlyPausePoint.X, (int)nearlyPausePoint.Y, 0, centerDist, angle, 0);
                    AppendTouchBlobInfor(args);
                    RaiseStateEvent(args);
                }
            }
        }
    }
}
