/*
 * Recognizes a second finger tapping while a first finger stays down, and raises the gesture after
 * a delay with a count of the taps. TouchDownHandler and TouchUpHandler branch on
 * Manager.TouchIDs.Count. They keep the second finger's down frame and point in lastDownFrame and
 * secondDownPt, and the previous release frame in lastUpFrame. Near-simultaneous downs or ups
 * invalidate the stage or cancel the pending event. OnFrame raises the pending event once
 * delayFrameCount frames have passed.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    ///用两个手指分别按住屏幕上的两个位置，然后再单击第一个手指返回的位置的手势。
    /// </summary>
    public sealed class SecondClickGesture : EventGesture
    {
        private GestureEventArgs evt;
        private long lastDownFrame;
        /// <summary>
        /// Waits the larger of the two limits so that a cancelling down or up, or another tap that
        /// raises ClickCount, can arrive before the event is raised.
        /// </summary>
        private readonly long delayFrameCount = Math.Max(TouchOptions.DelayRecognizeFrameCount, TouchOptions.ClickFrameThreshold);
        private Point secondDownPt;
        private long lastUpFrame;
        private bool isFirstSecondUpTooClose;

        /// <summary>
        /// 初始化类SecondClickGesture的实例。
        /// </summary>
        public SecondClickGesture()
            : base(TouchEvent.SecondClickEvent)
        {
            lastDownFrame = lastUpFrame = INVALIDFRAME;
        }

        /// <summary>
        /// touch down handler
        /// </summary>
        /// <param name="e"></param>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            int cnt = Manager.TouchIDs.Count;
            switch (cnt)
            {

                case 1:
                    lastDownFrame = e.FrameID;
                    break;
                case 2:
                    secondDownPt.X = secondDownPt.Y = INVALIDPOSITION;
                    // A second finger landing within DelayRecognizeFrameCount of the first counts
                    // as a two-finger press, not a hold-and-tap, so the down frame is invalidated;
                    // otherwise its frame and point are kept for the tap test.
                    if (e.FrameID - lastDownFrame <= TouchOptions.DelayRecognizeFrameCount)
                    {
                        lastDownFrame = INVALIDFRAME;
                    }
                    else
                    {
                        lastDownFrame = e.FrameID;
                        secondDownPt = new Point(e.X, e.Y);
                    }
                    break;
                case 3:
                    // A third finger landing soon after the previous down cancels any pending
                    // event.
                    if (e.FrameID - lastDownFrame <= TouchOptions.DelayRecognizeFrameCount)
                    {
                        evt = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// touch up handler
        /// </summary>
        /// <param name="e"></param>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            int cnt = Manager.TouchIDs.Count;
            switch (cnt)
            {

                case 3:
                    lastUpFrame = e.FrameID;
                    break;
                case 2:
                    // A release close behind the previous one (recorded by case 3) is part of a
                    // multi-finger lift and invalidates lastUpFrame.
                    if (e.FrameID - lastUpFrame <= TouchOptions.DelayRecognizeFrameCount)
                    {
                        lastUpFrame = INVALIDFRAME;
                    }
                    else
                    {
                        // Example with ClickFrameThreshold 15: first finger down at frame 10,
                        // second at 40, second up at 48 near its down point gives 8 < 15, a tap; a
                        // pending event not yet raised passes its ClickCount on, so another tap in
                        // time makes it 2.
                        if (Blob.HasNotMoved(e.X, e.Y, secondDownPt.X, secondDownPt.Y, TouchOptions.ClickDistThreshold) == true &&
                            e.FrameID - lastDownFrame < TouchOptions.ClickFrameThreshold)
                        {
                            int clk = evt == null ? 0 : evt.ClickCount;
                            evt = new GestureEventArgs(GestureEvent, e.X, e.Y, clk + 1);
                            AppendTouchBlobInfor(evt);
                        }
                        lastUpFrame = e.FrameID;
                    }
                    break;
                case 1:
                    // If the remaining finger lifts right after the tapping one, both were lifted
                    // together and the pending event is dropped.
                    if (e.FrameID - lastUpFrame <= TouchOptions.DelayRecognizeFrameCount)
                    {
                        evt = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// 处理逻辑相应某一帧。
        /// </summary>
        /// <param name="frameID">帧ID。</param>
        protected internal override void OnFrame(long frameID)
        {
            if (evt != null && frameID - evt.FrameID >= delayFrameCount)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
    }

}
