/*
 * Holds one rotation step: the new angle, the previous angle and their difference, all fixed at
 * construction together with the centre. ToString prints the three angles with eight decimal
 * places.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 手势Rotate事件参数
    /// </summary>
    public sealed class RotateEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// 获得当前手势前一个的角度
        /// </summary>
        public Double LastDegree { get; private set; }

        /// <summary>
        /// 获得当前手势下一个的角度
        /// </summary>
        public Double NewDegree { get; private set; }

        /// <summary>
        /// 获得当前手势角度变换量
        /// </summary>
        public Double Degree { get; private set; }

        /// <summary>
        /// 创建一个RotateEventArgs事件参数实例
        /// </summary>
        /// <param name="centerx"></param>
        /// <param name="centery"></param>
        /// <param name="newDegree"></param>
        /// <param name="lastDegree"></param>
        public RotateEventArgs(RoutedEvent routedEvent, Double centerx, Double centery, Double newDegree, Double lastDegree)
            : base(routedEvent, centerx, centery)
        {
            NewDegree = newDegree;
            LastDegree = lastDegree;
            // Degree is the plain difference between the two angles, with no wrap-around. For
            // example, 30 and 20 give 10, and 350 and 10 give 340.
            Degree = NewDegree - LastDegree;
        }

        public override string ToString()
        {
            // "N08" formats a number with group separators and eight decimal places.
            return String.Format("RotateEventArgs: FrameID:{0}  Event:{1}  X:{2}  Y:{3}  NewDegree:{4}  LastDegree:{5}  Degree:{6}  GestureState:{7}",
                FrameID, RoutedEvent.Name, X, Y, NewDegree.ToString("N08"), LastDegree.ToString("N08"), Degree.ToString("N08"), GestureState);
        }
    }
}
