/*
 * Raises a drag-move state event on every frame while any touch is tracked, using the average
 * position of all tracked touches as the centre. It remembers the start centre and the previous
 * centre, and resets both when the frames stop being consecutive. Because of this reset, a pause
 * or a new touch begins a fresh drag.
 */
using System.Windows.Controls;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 单指或按住滑动手势
    /// </summary>
    public sealed class DragMoveGesture : DurativeGesture
    {
        /// <summary>
        /// Holds the first touch's frame ID at the last raised event.
        /// </summary>
        long lastGestureFrame = INVALIDFRAME;
        Point startCenter;
        Point lastCenter;

        public DragMoveGesture()
            : base(TouchEvent.DragMoveEvent) { }

        protected internal override void OnFrame(long frameID)
        {
            if (Manager.TouchIDs.Count > 0)
            {
                Point newCenter = new Point(0.0, 0.0);

                for (int i = 0; i < Manager.TouchIDs.Count; ++i)
                {
                    int id = Manager.TouchIDs[i];
                    BlobInfo blob = Manager.GetBlobInfo(id);
                    newCenter.X += blob.X;
                    newCenter.Y += blob.Y;
                }
                BlobInfo blob1 = Manager.GetBlobInfo(Manager.TouchIDs[0]);

                // The centre is the plain average of the touches; for example, touches at (0,0)
                // and (100,50) give (50,25).
                newCenter.X /= Manager.TouchIDs.Count;
                newCenter.Y /= Manager.TouchIDs.Count;

                // When the frames are not consecutive, both stored centres reset to the current
                // one. The first event of a new drag therefore has a zero total and a zero delta.
                if (blob1.FrameID - lastGestureFrame > 1)
                {
                    startCenter = newCenter;
                    lastCenter = newCenter;
                }

                DragMoveEventArgs eventArg = new DragMoveEventArgs(GestureEvent, newCenter.X, newCenter.Y,
                    Point.Subtract(newCenter, startCenter), Point.Subtract(newCenter, lastCenter));
                AppendTouchBlobInfor(eventArg);
                RaiseStateEvent(eventArg);

                lastGestureFrame = blob1.FrameID;
                lastCenter = newCenter;
            }

            // The base OnFrame runs on every frame, whether or not any touch is tracked.
            base.OnFrame(frameID);
        }
    }
}
