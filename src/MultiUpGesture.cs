/*
 * Recognizes three touches lifting within short frame gaps and, after a delay, raises a gesture at
 * the mean of the three release points. TouchUpHandler advances through the releases seen while
 * Manager.TouchIDs counts 3, 2 and 1. It keeps the running point sum in centerPt and the sequence
 * flag in isSequential. OnFrame raises the pending event once and clears it.
 */
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 三个或三个以上手指几乎同时离开计算机触摸屏或电子白板(MultiUp)的手势。
    /// </summary>
    public sealed class MultiUpGesture : EventGesture
    {
        private long lastUpFrame;
        private Point centerPt;
        private bool isSequential;
        private double delayFrame;
        private GestureEventArgs evt;

        public MultiUpGesture()
            : base(TouchEvent.MultiUpEvent)
        {
        }


        /// <summary>
        /// 通知事件处理程序某一触点弹起的信息。
        /// </summary>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            //multiUp是不是必须是连续的？
            //否则对多次点击检测也有影响
            switch (Manager.TouchIDs.Count)
            {
                case 3:
                    isSequential = true;
                    centerPt = new Point(e.X, e.Y);
                    break;
                case 2:
                    // Each step requires the gap from the previous release to be at most
                    // DelayRecognizeFrameCount: releases at frames 50, 52 and 53 with a limit of 5
                    // keep the flag true.
                    isSequential = e.FrameID - lastUpFrame <= TouchOptions.DelayRecognizeFrameCount;
                    lastUpFrame = e.FrameID;
                    centerPt.X += e.X;
                    centerPt.Y += e.Y;
                    break;
                case 1:
                    isSequential = isSequential && !(e.FrameID - lastUpFrame > TouchOptions.DelayRecognizeFrameCount);

                    if (isSequential)
                    {
                        centerPt.X += e.X;
                        centerPt.Y += e.Y;
                        // The three summed points are averaged: (0,0), (30,0) and (0,30) give
                        // (10,10).
                        centerPt.X /= 3;
                        centerPt.Y /= 3;
                        evt = new GestureEventArgs(GestureEvent, centerPt.X, centerPt.Y);
                        AppendTouchBlobInfor(evt);
                        delayFrame = TouchOptions.DelayRecognizeFrameCount;
                    }
                    else
                    {
                        evt = null;
                    }
                    break;
            }
            // Every branch records this release's frame, including the first, so case 2 measures
            // its gap from it.
            lastUpFrame = e.FrameID;
        }

        /// <summary>
        /// 处理逻辑相应某一帧。
        /// </summary>
        /// <param name="frameID">帧ID。</param>
        protected internal override void OnFrame(long frameID)
        {
            // Strictly more than delayFrame frames must pass after the event's frame before it is
            // raised.
            if (evt != null && (frameID - evt.FrameID > delayFrame))
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
    }
}
