/*
 * Recognises a second touch pressed on its own, more than DelayRecognizeFrameCount frames after
 * the first. It raises an event at the second touch's point after that many more frames, unless a
 * third touch arrives within them.
 */
using System;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 第二个触点在第一个触点之后单独按下
    /// </summary>
    public sealed class SecondDownGesture : EventGesture
    {
        GestureEventArgs evt;
        long lastDownFrame;
        public SecondDownGesture()
            : base(TouchEvent.SecondDownEvent)
        {
            lastDownFrame = INVALIDFRAME;
        }
        /// <summary>
        /// 1-检测新触点的按下
        /// </summary>
        /// <param name="e"></param>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            switch (Manager.TouchIDs.Count)
            {
                case 1:
                    lastDownFrame = e.FrameID;
                    break;
                case 2:
                    //与第一个触点几乎同时按下, 不是第二触点事件
                    if ((e.FrameID - lastDownFrame) <= TouchOptions.DelayRecognizeFrameCount)
                    {
                        evt = null;
                    }
                    else
                    {
                        // With a delay of 3, a first press at frame 10 and a second at 12 count as
                        // pressed together and give no event, while a second press at frame 20
                        // prepares one here.
                        evt = new GestureEventArgs(GestureEvent, e.X, e.Y, 0);
                        this.AppendTouchBlobInfor(evt);
                    }
                    break;
                case 3:
                    //第三个触点紧随其后
                    if (null != evt && (e.FrameID - evt.FrameID) <= TouchOptions.DelayRecognizeFrameCount)
                        evt = null;
                    break;
            }
        }
        /// <summary>
        /// 2-检测一定帧数内的新触点
        /// </summary>
        /// <param name="frameID"></param>
        protected internal override void OnFrame(long frameID)
        {
            // Fires once the frame is DelayRecognizeFrameCount past the event's frame, then clears
            // the event so it fires only once.
            if (null != evt && frameID - evt.FrameID >= TouchOptions.DelayRecognizeFrameCount)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
    }
}
