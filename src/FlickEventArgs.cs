/*
 * Describes a flick: a velocity vector, the number of touches involved, and a direction derived
 * from that velocity. Direction lists eight directions, and FlickEventArgs fixes its value once in
 * the constructor through TouchUtil.Cal8Direction. ToString writes every value on one line.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch    
{
    /// <summary>
    /// 快速滑动方向
    /// </summary>
    public enum Direction
    { 
        /// <summary>
        /// The members take the implicit values 0 to 7 in declared order, so any code that converts
        /// an index to a Direction depends on this exact order.
        /// </summary>
        RIGHT,
        DOWNRIGHT,
        DOWN,
        DOWNLEFT,
        UPRIGHT,
        UP,
        UPLEFT,
        LEFT
    }

    /// <summary>
    /// Flick事件参数
    /// </summary>
    public sealed class FlickEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// 获得速度向量
        /// </summary>
        public Vector Velocity { get; private set; }

        /// <summary>
        /// 获得flick时触点个数
        /// </summary>
        public Int32 FlickTouchCount { get; private set; }

        /// <summary>
        /// 获得方向
        /// </summary>
        public Direction Direction { get; private set; }

        /// <summary>
        /// 创建段时间内滑动的FlickEventArgs实例
        /// </summary>
        /// <param name="centerx"></param>
        /// <param name="centery"></param>
        /// <param name="velocity"></param>
        public FlickEventArgs(RoutedEvent routedEvent, Double centerx, Double centery,
            Vector velocity, Int32 flickTouchCount)
            : base(routedEvent, centerx, centery)
        {
            this.FlickTouchCount = flickTouchCount;
            this.Velocity = velocity;
            // Direction is set only here, from the same velocity that is stored. It does not
            // change after construction.
            this.Direction = TouchUtil.Cal8Direction(velocity);
        }

        public override string ToString()
        {
            // The velocity and touch count are printed with their default formatting.
            return String.Format("FlickEventArgs: FrameID:{0}  Event:{1}  X:{2}  Y:{3}  Velocity:{4}  FlickTouchCount:{5}  GestureState:{6}",
                FrameID, RoutedEvent.Name, X, Y, Velocity, FlickTouchCount, GestureState);
        }
    }
}
