/*
 * Recognises two touches pressed within DelayRecognizeFrameCount frames of each other and raises
 * one event at their midpoint, unless a third touch follows within the same window.
 * TouchDownHandler prepares or cancels a pending event, and OnFrame raises it once enough frames
 * have passed.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 两个触点同时按下
    /// </summary>
    public sealed class DualDownGesture : EventGesture
    {
        /// <summary>
        /// Pending event; null when nothing is waiting or the pair was rejected.
        /// </summary>
        GestureEventArgs evt;
        long lastDownFrame;
        Point firstDownPt;
        public DualDownGesture()
            : base(TouchEvent.DualDownEvent)
        {
            lastDownFrame = INVALIDFRAME;
        }
        /// <summary>
        /// 1-检测新触点的按下
        /// </summary>
        /// <param name="e"></param>
        public override void TouchDownHandler(TouchEventArgs e)
        {
                //initialize
                switch (Manager.TouchIDs.Count)
                {
                    case 1:
                        lastDownFrame = e.FrameID;
                        firstDownPt = new Point(e.X, e.Y);
                        break;
                    case 2:
                        if((e.FrameID - lastDownFrame)<= TouchOptions.DelayRecognizeFrameCount)
                        {
                            // Midpoint of the first and second press points. With a delay of 3,
                            // presses at frames 10 and 12 qualify, while presses at 10 and 14 do
                            // not.
                            evt = new GestureEventArgs(GestureEvent, (firstDownPt.X + e.X) / 2, (firstDownPt.Y + e.Y) / 2, 0);
                            this.AppendTouchBlobInfor(evt);
                        }
                        else
                            evt = null;
                        break;
                    case 3:
                        //第三个触点紧随其后, 非两点
                        if (null!=evt && (e.FrameID - evt.FrameID) <= TouchOptions.DelayRecognizeFrameCount)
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
