/*
 * Raises the dual-touch state event on every frame in which exactly two touches are down and this
 * gesture's own down/up count agrees. The event carries their midpoint, their distance and the
 * angle from the first point to the second, then the base frame handling runs.
 */
using System;
using System.Linq;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// dectection of two touch
    /// </summary>
    public sealed class DualTouchGesture : DurativeGesture
    {
       /// <summary>
       /// Counts the downs and ups this gesture received; frames where it differs from the
       /// manager's count raise nothing.
       /// </summary>
       private int touchCount = 0;
       public DualTouchGesture()
            : base( TouchEvent.DualTouchEvent )
        {
        }
       
        /// <summary>
        /// override.for handling touch down event
        /// </summary>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            touchCount++;
        }
        /// <summary>
        /// override.for handling touch up event
        /// </summary>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            touchCount--;
        }

        /// <summary>
        /// call every frame to raise events
        /// </summary>
        protected internal override void OnFrame(long frameID)
        {
            if (Manager.TouchIDs.Count == 2)
            {
                if (touchCount == Manager.TouchIDs.Count)
                {

                    var blobA = Manager.GetBlobInfo(Manager.TouchIDs[0]);
                    var blobB = Manager.GetBlobInfo(Manager.TouchIDs[1]);

                    
                    double dist = Point.Subtract(blobA.Center, blobB.Center).Length;
                    double x = (blobA.Center.X + blobB.Center.X) / 2;
                    double y = (blobA.Center.Y + blobB.Center.Y) / 2;
                    // Angle in radians from the first touch to the second, in the range given by
                    // Atan2.
                    double angle = Math.Atan2(blobB.Center.Y - blobA.Center.Y, blobB.Center.X - blobA.Center.X);
                    GestureEventArgs args = new GestureEventArgs(GestureEvent, x, y, 0, dist, angle, 0);
                    AppendTouchBlobInfor(args);
                    RaiseStateEvent(args);
                }
            }
            // Runs on every frame, whether or not an event was raised.
            base.OnFrame(frameID);
        }

    }
}
