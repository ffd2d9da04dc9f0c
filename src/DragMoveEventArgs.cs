/*
 * Carries one drag-move frame: the centre point passed to the base args, plus two vectors.
 * TotalVector is the change from where the drag started, and DeltaVector is the change since the
 * previous frame. HorizontalChange and VerticalChange are the components of the per-frame change.
 * ToString writes every value on one line for logging.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 单指或按住滑动中接触点平均位置的距离改变事件参数
    /// </summary>
    public sealed class DragMoveEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// 从开始到当前，所有DragDeltaGesture中的DeltaVector累加结果
        /// </summary>
        public Vector TotalVector { get; private set; }

        /// <summary>
        /// 获得当前手势移动距离
        /// </summary>
        public Vector DeltaVector { get; private set; }

        /// <summary>
        /// 获得当前手势水平方向移动距离
        /// </summary>
        public Double HorizontalChange { get { return DeltaVector.X; } }
	
        /// <summary>
        /// 获得当前手势垂直方向移动距离
        /// </summary>
        public Double VerticalChange { get { return DeltaVector.Y; } }

        /// <summary>
        /// 创建一个DragDeltaGesture的实例
        /// </summary>
        /// <param name="centerx"></param>
        /// <param name="centery"></param>
        /// <param name="totalVector"></param>
        /// <param name="deltaVector"></param>
        public DragMoveEventArgs(RoutedEvent routedEvent, Double centerx, Double centery, Vector totalVector, Vector deltaVector)
            : base(routedEvent, centerx, centery)
        {
            // Both vectors are stored as given. For example, a drag that starts at (100,100), was
            // at (110,100) last frame and is now at (120,105) has a total of (20,5) and a delta of
            // (10,5).
            TotalVector = totalVector;
            DeltaVector = deltaVector;
        }

        public override string ToString()
        {
            return String.Format("DragMoveEventArgs: FrameID:{0}  Event:{1}  X:{2}  Y:{3}  TotalVector:{4}  DeltaVector:{5}  GestureState:{6}",
                FrameID, RoutedEvent.Name, X, Y, TotalVector, DeltaVector, GestureState);
        }
    }
}
