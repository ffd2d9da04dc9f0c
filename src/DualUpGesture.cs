using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 两个手指几乎同时离开计算机触摸屏或电子白板(DualUp)的手势。
    /// <remarks>
    /// This class triggers a “dual up” gesture when two fingers lift
    /// from the surface at about the same time.
    /// </remarks>
    /// </summary>
    public sealed class DualUpGesture : EventGesture
    {
        /// <summary>
        /// Uses the three-to-two lift to check that no third finger left just before the two-finger
        /// lift.
        /// </summary>
        long lastUpFrame;
        bool isThirdTwoUpTooClose;
        private GestureEventArgs evt;
        private Point secondUpPt;

        /// <summary>
        /// Initializes a new instance of the <c>DualUpGesture</c> class.
        /// </summary>
        public DualUpGesture()
            : base(TouchEvent.DualUpEvent)
        {
            lastUpFrame = INVALIDFRAME;
            isThirdTwoUpTooClose = false;
        }

        /// <summary>
        /// 触点释放时调用。
        /// </summary>
        /// <param name="e">event parameter</param>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            int cnt = Manager.TouchIDs.Count;
            switch (cnt)
            {
                case 3:
                    lastUpFrame = e.FrameID;
                    break;
                case 2:
                    // A near-simultaneous earlier lift means this belongs to a larger multi-up, so
                    // DualUp is suppressed.
                    isThirdTwoUpTooClose = e.FrameID - lastUpFrame <= TouchOptions.DelayRecognizeFrameCount;
                    lastUpFrame = e.FrameID;
                    secondUpPt = new Point(e.X, e.Y);
                    break;
                case 1:
                    if (!isThirdTwoUpTooClose &&
                        e.FrameID - lastUpFrame <= TouchOptions.DelayRecognizeFrameCount)
                    {
                        // Reported at the midpoint of the two lift points. Example: (100,200) and
                        // (300,400) give (200,300).
                        evt = new GestureEventArgs(GestureEvent, (secondUpPt.X + e.X) / 2, (secondUpPt.Y + e.Y) / 2, 0);
                        AppendTouchBlobInfor(evt);
                    }
                    break;
            }
        }


        /// <summary>
        /// 根据帧ID处理行为逻辑。
        /// </summary>
        /// <param name="frameID">帧ID。</param>
        protected internal override void OnFrame(long frameID)
        {
            if (evt != null &&
                (frameID - evt.FrameID) >= TouchOptions.DelayRecognizeFrameCount)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
    }
}
