/*
 * Prepares a second-up event from a release made while two touches are tracked, and raises it
 * after TouchOptions.DelayRecognizeFrameCount frames. The pending event is dropped if the last
 * touch lifts within that window. A release made with three touches causes two-touch releases soon
 * after it to be ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 双击结束事件.只响应释放.
    /// </summary>
    public sealed class SecondUpGesture : EventGesture
    {
        GestureEventArgs evt;
        long thirdUpFrame = INVALIDFRAME;

        public SecondUpGesture()
            : base(TouchEvent.SecondUpEvent)
        {
            evt = null;
        }

        public override void TouchUpHandler(TouchEventArgs e)
        {
            switch (Manager.TouchIDs.Count)
            {
                case 3:
                    thirdUpFrame = e.FrameID; //点击频率太快的时候有可能是三指响应,那么此后就不应该响应.
                    break;

                case 2:
                    // A two-touch release within the delay window of a three-touch release
                    // produces no event.
                    if (e.FrameID - thirdUpFrame <= TouchOptions.DelayRecognizeFrameCount)
                        return;

                    evt = new GestureEventArgs(GestureEvent, e.X, e.Y);
                    AppendTouchBlobInfor(evt);
                    break;

                case 1:
                    // If the final touch lifts too soon after the pending release, the pending
                    // event is dropped.
                    if (evt != null && e.FrameID - evt.FrameID <= TouchOptions.DelayRecognizeFrameCount)
                    {
                        evt = null;
                    }
                    break;
            }
        }

        protected internal override void OnFrame(long frameID)
        {
            // The event is raised once the delay has passed and then cleared, so it fires only
            // once. For example, an event created at frame 100 with a delay of 5 is raised on
            // frame 105.
            if (evt != null && frameID - evt.FrameID >= TouchOptions.DelayRecognizeFrameCount)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
    }
}
