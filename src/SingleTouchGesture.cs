/*
 * Raises a continuous single-touch state event at the touch's current position on every frame in
 * which exactly one touch is held. The gesture keeps its own list of ids, filled by its down and
 * up handlers rather than taken from the manager's list, and OnFrame reads that list.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 一个手指在计算机触摸屏或电子白板上点触或拖动(SingleTouch)的手势。
    /// </summary>
    public sealed class SingleTouchGesture : DurativeGesture
    {
        private Collection<int> touchIDs = new Collection<int>();

        /// <summary>
        /// 初始化SingleTouch的实例。
        /// </summary>
        public SingleTouchGesture()
            : base(TouchEvent.SingleTouchEvent)
        {
        }


        /// <summary>
        /// 代表当前手势遇到"触点按下"动作时的调用，
        /// 一般开发者需要把按下的触点填入队列中。
        /// </summary>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            // No duplicate check: a repeated down for the same id adds a second entry, and Remove
            // drops only one.
            touchIDs.Add(e.TouchID);
        }

        /// <summary>
        /// 代表当前手势遇到"触点弹起"动作时的调用，
        /// 一般开发者需要把弹起的触点从队列中弹出。
        /// </summary>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            touchIDs.Remove(e.TouchID);
        }

        /// <summary>
        /// 根据帧ID处理行为逻辑。
        /// </summary>
        /// <param name="frameID">帧ID。</param>
        protected internal override void OnFrame(long frameID)
        {
            // With two or more ids tracked nothing is raised, even while one of them is being
            // dragged.
            if (touchIDs.Count == 1)
            {
                BlobInfo curr = Manager.GetBlobInfo(touchIDs[0]);
                var argus = new GestureEventArgs(GestureEvent, curr.X, curr.Y);
                AppendTouchBlobInfor(argus);
                RaiseStateEvent(argus);
            }
            base.OnFrame(frameID);
        }
    }
}
