/*
 * Recognises the release of a lone touch and raises an event at its point after
 * DelayRecognizeFrameCount frames, skipping any release that follows another release within that
 * many frames.
 */
namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 只有一个触点释放时的事件
    /// </summary>
    public sealed class SingleUpGesture : EventGesture
    {
        GestureEventArgs evt;
        /// <summary>
        /// Frame of the last release seen while two touches were counted. It is not reset, so it
        /// only affects releases that come soon after it.
        /// </summary>
        long secondUpFrame;
        public SingleUpGesture()
            : base(TouchEvent.SingleUpEvent)
        {
            secondUpFrame = INVALIDFRAME;
        }
        /// <summary>
        /// 1-检测触点的释放
        /// </summary>
        /// <param name="e"></param>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            if (Manager.TouchIDs.Count == 2)
                secondUpFrame = e.FrameID;
            else if (Manager.TouchIDs.Count == 1)
            {
                // With a delay of 3, releases at frames 40 and 42 count as a two-finger lift and
                // raise nothing, while a lone release at frame 60 prepares the event.
                if (e.FrameID - secondUpFrame <=TouchOptions.DelayRecognizeFrameCount)
                {
                    return;
                }
                evt = new GestureEventArgs(GestureEvent,e.X,e.Y);
                AppendTouchBlobInfor(evt);
            }
        }
        /// <summary>
        /// 2-延迟一定帧数后触发事件
        /// </summary>
        /// <param name="frameID"></param>
        protected internal override void OnFrame(long frameID)
        {
            // Fires once the frame is DelayRecognizeFrameCount past the event's frame, then clears
            // the event so it fires only once.
            if (null!=evt && frameID - evt.FrameID >=TouchOptions.DelayRecognizeFrameCount)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
            
        }
    }
}
