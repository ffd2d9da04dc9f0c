/*
 * Prepares a single-down event when the first touch lands and raises it after
 * DelayRecognizeFrameCount frames. If a second touch lands within that window, the pending event
 * is cleared and never raised.
 */
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 单指手势开始事件.仅响应点击后放开,不响应按住.
    /// </summary>
    public sealed class SingleDownGesture : EventGesture
    {
        GestureEventArgs evt;

        public SingleDownGesture() : base(TouchEvent.SingleDownEvent) 
        { }

        public override void TouchDownHandler(TouchEventArgs e)
        {
            // An event is prepared only when this touch is the only one tracked.
            if (Manager.TouchIDs.Count == 1)
            {
                evt = new GestureEventArgs(GestureEvent, e.X, e.Y);
                AppendTouchBlobInfor(evt);
            }
            else if (Manager.TouchIDs.Count == 2)
            {
                // double-click时清除,
                if (evt != null && e.FrameID - evt.FrameID <= TouchOptions.DelayRecognizeFrameCount)
                {
                    evt = null;
                }
            }
        }

        protected internal override void OnFrame(long frameID)
        {
            // 响应延时
            if (evt != null && frameID - evt.FrameID >= TouchOptions.DelayRecognizeFrameCount)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
    }
}
