/*
 * Raises a continuous multi-touch state event on every frame while at least
 * TouchOptions.MultiTouchCount touches are active. The event reports the center and area of the
 * box enclosing all their contacts. CalMultiTouchInfor fills touchArea and touchCenter, which
 * OnFrame reads straight afterwards.
 */
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 两个或两个以上手指在计算机触摸屏或电子白板上同时移动并围成区域的手势(MultiMove)。 
    /// </summary>
    public sealed class MultiMoveGesture : DurativeGesture
    {
        private double touchArea;
        private Point touchCenter;

        /// <summary>
        /// 初始化MultiMoveGesture实例。
        /// </summary>
        public MultiMoveGesture()
            : base(TouchEvent.MultiMoveEvent)
        {
        }

        #region 重写基础事件处理方法

        /// <summary>
        /// 处理逻辑相应某一帧。
        /// </summary>
        /// <param name="frameID">帧ID。</param>
        protected internal override void OnFrame(long frameID)
        {
            if (Manager.TouchIDs.Count >= TouchOptions.MultiTouchCount)
            {
                CalMultiTouchInfor();

                // The center goes into the position arguments and the area into the last argument.
                var args = new GestureEventArgs(GestureEvent, touchCenter.X, touchCenter.Y, 0, 0, 0, touchArea);

                AppendTouchBlobInfor(args);
                RaiseStateEvent(args);
            }
            base.OnFrame(frameID);
        }
        #endregion

        #region 多点触摸计算

        private void CalMultiTouchInfor()
        {
            double minX = 1000000;
            double minY = 1000000;
            double maxX = 0;
            double maxY = 0;

            for (int i = 0; i < Manager.TouchIDs.Count; i++)
            {
                int id = Manager.TouchIDs[i];
                var curr = Manager.GetBlobInfo(id);
                if (curr == null)
                    continue;

                // Each contact counts as a rectangle of its Width and Height around its center;
                // the halves use integer division, so a width of 11 gives 5.
                int halfx = curr.Width / 2;
                int halfy = curr.Height / 2;

                if (minX > curr.X - halfx)
                {
                    minX = curr.X - halfx;
                }
                if (minY > curr.Y - halfy)
                {
                    minY = curr.Y - halfy;
                }
                if (maxX < curr.X + halfx)
                {
                    maxX = curr.X + halfx;
                }
                if (maxY < curr.Y + halfy)
                {
                    maxY = curr.Y + halfy;
                }
            }
            // Example: touches at (100,100) sized 10x10 and (200,150) sized 20x20 span x 95..210
            // and y 95..160, giving area 115 × 65 = 7475 and center (152.5, 127.5).
            touchArea = (maxX - minX) * (maxY - minY);

            touchCenter = new Point();
            touchCenter.X = (maxX + minX) / 2;
            touchCenter.Y = (maxY + minY) / 2;
        }

        #endregion
    }
}
