using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 一个手指按下后在原处很快抬起的手势。
    /// </summary>
    public sealed class SingleClickGesture : EventGesture
    {
        private GestureEventArgs evt;
        private long lastDownFrame;
        /// <summary>
        /// A click is held at least this many frames before it is raised, so a following tap can
        /// still count up ClickCount.
        /// </summary>
        private readonly long delayFrameCount = Math.Max(TouchOptions.DelayRecognizeFrameCount, TouchOptions.ClickFrameThreshold);
        private Point downPt;

        /// <summary>
        /// 初始化类SingleClickGesture的实例。
        /// </summary>
        public SingleClickGesture()
            : base(TouchEvent.SingleClickEvent)
        {
            lastDownFrame = INVALIDFRAME;
        }

        /// <summary>
        /// touch down handler
        /// </summary>
        /// <param name="e"></param>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            // The number of fingers counted here already includes the finger just pressed.
            switch (Manager.TouchIDs.Count)
            {
                case 1:
                    lastDownFrame = e.FrameID;
                    downPt = new Point(e.X, e.Y);
                    break;
                case 2:
                    // A second finger cancels the click in progress.
                    lastDownFrame = INVALIDFRAME;
                    break;
            }
        }

        /// <summary>
        /// touch up handler
        /// </summary>
        /// <param name="e"></param>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            // The finger must lift near its down point and within the click frame limit. Every
            // repeat within the delay adds 1 to ClickCount.
            if (Manager.TouchIDs.Count == 1 &&
                Blob.HasNotMoved(e.X, e.Y, downPt.X, downPt.Y, TouchOptions.ClickDistThreshold) &&
                e.FrameID - lastDownFrame < TouchOptions.ClickFrameThreshold)
            {
                int clk = evt == null ? 0 : evt.ClickCount;
                evt = new GestureEventArgs(GestureEvent, e.X, e.Y, clk + 1);
                AppendTouchBlobInfor(evt);
            }
        }

        /// <summary>
        /// 处理逻辑相应某一帧。
        /// </summary>
        /// <param name="frameID">帧ID。</param>
        protected internal override void OnFrame(long frameID)
        {
            // Raised only after the delay has passed with no further tap.
            if (evt != null && frameID - evt.FrameID >= delayFrameCount)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
    }
}
