/*
 * Holds one zoom step: the new distance, the previous distance and their ratio, computed at
 * construction together with the centre. ToString prints both distances with eight decimal places.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 手势Zoom缩放倍数事件
    /// </summary>
    public sealed class ZoomEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// 获得当前手势上一个点中心到中心的距离
        /// </summary>
        public Double LastDistance { get; private set; }

        /// <summary>
        /// 获得当前手势手指中心到中间的距离
        /// </summary>
        public Double NewDistance { get; private set; }

        /// <summary>
        /// 获得当前手势缩放倍数
        /// </summary>
        public Double ZoomFactor { get; private set; }

        /// <summary>
        /// 创建一个ZoomEventArgs事件参数实例
        /// </summary>
        /// <param name="centerx"></param>
        /// <param name="centery"></param>
        /// <param name="newDistance"></param>
        /// <param name="lastDistance"></param>
        public ZoomEventArgs(RoutedEvent routedEvent, Double centerx, Double centery, Double newDistance, Double lastDistance)
            : base(routedEvent, centerx, centery)
        {
            NewDistance = newDistance;
            LastDistance = lastDistance;
            // The factor is a plain ratio; for example, 150 over 100 gives 1.5 and 80 over 100
            // gives 0.8. A LastDistance of 0 gives infinity, or NaN if NewDistance is also 0,
            // under double division.
            ZoomFactor = NewDistance / LastDistance;
        }

        public override string ToString()
        {
            return String.Format("ZoomEventArgs: FrameID:{0}  Event:{1}  X:{2}  Y:{3}  NewDistance:{4}  LastDistance:{5}  ZoomFactor:{6}  GestureState:{7}",
                FrameID, RoutedEvent.Name, X, Y, NewDistance.ToString("N08"), LastDistance.ToString("N08"), ZoomFactor, GestureState);
        }
    }
}
