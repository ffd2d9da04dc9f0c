/*
 * Raises a single-move state event, carrying the move's position, for each move made while exactly
 * one touch is tracked. Moves made while more touches are tracked produce nothing here.
 */
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 单指滑动
    /// </summary>
    public sealed class SingleMoveGesture : DurativeGesture
    {
        public SingleMoveGesture()
            : base(TouchEvent.SingleMoveEvent)
        { }

        public override void TouchMoveHandler(TouchEventArgs e)
        {
            if (Manager.TouchIDs.Count == 1)
            {
                GestureEventArgs eventArg = new GestureEventArgs(GestureEvent, e.X, e.Y);
                AppendTouchBlobInfor(eventArg);
                RaiseStateEvent(eventArg);
            }
        }
    }
}
