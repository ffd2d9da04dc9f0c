/*
 * Raises a continuing state event while exactly two touches move together, carrying their
 * midpoint, their distance and the angle of the line between them.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 两触点移动时的事件
    /// </summary>
    public sealed class DualMoveGesture : DurativeGesture
    {
        public DualMoveGesture()
            : base(TouchEvent.DualMoveEvent)
        {

        }
        /// <summary>
        /// 1-检测两触点的移动
        /// </summary>
        /// <param name="e"></param>
        public override void TouchMoveHandler(TouchEventArgs e)
        {
            if (Manager.TouchIDs.Count == 2)
            {

                BlobInfo b0 = Manager.GetBlobInfo(Manager.TouchIDs[0]);
                BlobInfo b1 = Manager.GetBlobInfo(Manager.TouchIDs[1]);
                // Acts only when both blobs carry the same frame, so the two positions belong to
                // one update.
                if (b0.FrameID != b1.FrameID)
                    return;
                //判断是否存在移动
                if (b0.IsMoving && b1.IsMoving)
                {
                    // Distance between the two centres, sent with the event.
                    double dist = Point.Subtract(b0.Center, b1.Center).Length;
                    //双指的中心
                    double ptX = (b0.Center.X + b1.Center.X) / 2;
                    double ptY = (b0.Center.Y + b1.Center.Y) / 2;
                    //双指的倾斜角度
                    double angle = Math.Atan2(b1.Center.Y - b0.Center.Y, b1.Center.X - b0.Center.X);
                    // angle lies in -PI to PI: 0 when b1 is right of b0 and PI/2 when b1 is below
                    // it, as y grows downward.
                    GestureEventArgs evt = new GestureEventArgs(GestureEvent, ptX, ptY, 0, dist, angle, 0);
                    AppendTouchBlobInfor(evt);
                    RaiseStateEvent(evt);
                }
            }
        }
    }
}
