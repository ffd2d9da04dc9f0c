/*
 * Combines several gesture args from one frame into a single manipulate arg. AddChild stores each
 * child, adds its rotation to a running angle, multiplies its zoom into a running factor, moves
 * the centre to the child's position and flags which kinds of change were seen. After each add,
 * the translation vector is rebuilt from all stored move children. GetRouteArgList returns the
 * children followed by this arg, and ToString prints them in the same order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// Manipulate手势枚举
    /// </summary>
    enum ManipulationType
    {
        /// <summary>
        /// Scale has the value 6 and shares the Rotate bit (2), so a test for Rotate is also true
        /// after a zoom child is added.
        /// </summary>
        Translate = 0x1,
        Rotate = 0x2,
        Scale = Rotate | 0x4
    }

    /// <summary>
    /// 一指或多指移动手势事件参数
    /// </summary>
    public sealed class ManipulateEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// 累加手势类型
        /// </summary>
        ManipulationType manipulationType;

        /// <summary>
        /// 获得摩擦系数，即别除以这个数达到变慢效果
        /// </summary>
        public Double Inertia { get; private set; }

        /// <summary>
        /// 获得ManipulateEventArgs列表，即所有调用对象的参数
        /// </summary>
        public List<BaseGestureEventArgs> Children { get; private set; }

        /// <summary>
        /// 获得Totaldegree，累加的角度增量结果
        /// </summary>
        public Double Totaldegree { get; private set; }

        /// <summary>
        /// 获得累加的缩放倍数结果
        /// </summary>
        public Double TotalZoomFactor { get; private set; }

        /// <summary>
        /// 获得/设置当前手势移动总距离的向量，即所有TranslationGesture元素参数相加向量
        /// </summary>
        public Vector TotalVector { get; private set; }

        /// <summary>
        /// 获得/设置当前手势移动距离的向量
        /// </summary>
        public Vector DeltaVector { get; private set; }

        /// <summary>
        /// 创建一个ManipulateEventArgs的实例
        /// </summary>
        /// <param name="centerx"></param>
        /// <param name="centery"></param>
        /// <param name="inertia"></param>
        public ManipulateEventArgs(RoutedEvent routedEvent, Double centerx, Double centery, Double inertia)
            : base(routedEvent, centerx, centery)
        {
            // Nothing is flagged at the start. The angle starts at 0, and the zoom factor starts
            // at 1 so the first zoom child's factor is taken as it is.
            manipulationType = 0;
            Inertia = inertia;
            Children = new List<BaseGestureEventArgs>();
            Totaldegree = 0.0;
            TotalZoomFactor = 1.0;
        }

        /// <summary>
        /// 载入一个子ManipulateEventArgs
        /// </summary>
        /// <param name="child"></param>
        public void AddChild(BaseGestureEventArgs child)
        {
            Children.Add(child);

            // Each rotate child adds its Degree; for example, children with 5 and -2 give a
            // Totaldegree of 3.
            if (child.RoutedEvent == TouchEvent.RotateEvent)
            {
                RotateEventArgs rotate = (RotateEventArgs)child;
                Totaldegree += rotate.Degree;
                // Each matching child overwrites X and Y, so the last matching child added sets
                // the centre.
                X = rotate.X;
                Y = rotate.Y;
                manipulationType |= ManipulationType.Rotate;
            }

            // Zoom factors multiply; for example, 1.2 and then 0.5 give 0.6.
            if (child.RoutedEvent == TouchEvent.ZoomEvent)
            {
                ZoomEventArgs zoom = (ZoomEventArgs)child;
                TotalZoomFactor *= zoom.ZoomFactor;
                
                X = zoom.X;
                Y = zoom.Y;

                manipulationType |= ManipulationType.Scale;
            }

            if (child.RoutedEvent == TouchEvent.SingleMoveEvent)
            {
                // Single-move children are read as plain GestureEventArgs for their position and,
                // further down, their SegVector.
                GestureEventArgs moveEvent = (GestureEventArgs)child;

                X = moveEvent.X;
                Y = moveEvent.Y;

                manipulationType |= ManipulationType.Translate;
               
            }

            if (child.RoutedEvent == TouchEvent.DualMoveEvent)
            {
                // Dual-move children must be DragMoveEventArgs, or this cast throws.
                DragMoveEventArgs dualEvent = (DragMoveEventArgs)child;

                X = dualEvent.X;
                Y = dualEvent.Y;

                manipulationType |= ManipulationType.Translate;
            }

            

            // TotalVector is rebuilt from scratch on every call, so it always equals the sum over
            // the current children rather than a total carried between calls.
            TotalVector = new Vector(0, 0);

            Children.ForEach(o =>
            {
                if (o.RoutedEvent == TouchEvent.SingleMoveEvent)
                {
                    // A lone single-move child has its SegVector scaled by 1.2; when other
                    // children are present, each is added unscaled. For example, (10,0) alone
                    // gives (12,0), but together with a rotate child it gives (10,0). Dual-move
                    // children add their TotalVector.
                    if (Children.Count == 1)
                        TotalVector += ((GestureEventArgs)o).SegVector*1.2;
                    else
                        TotalVector += ((GestureEventArgs)o).SegVector;
                }
                else if (o.RoutedEvent == TouchEvent.DualMoveEvent)
                    TotalVector += ((DragMoveEventArgs)o).TotalVector;
            });
        }

        /// <summary>
        /// 获得能够反映事件路线参数List
        /// </summary>
        /// <returns></returns>
        public List<BaseGestureEventArgs> GetRouteArgList()
        {
            // The children come first and this combined arg comes last.
            List<BaseGestureEventArgs> list = new List<BaseGestureEventArgs>();
            list.AddRange(Children);
            list.Add(this);
       
            return list;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Children.ForEach(o =>
            {
                sb.AppendLine(o.ToString());
            });
            // The children's lines are followed by this arg's own line, which comes from the base
            // class.
            sb.AppendLine(base.ToString());
            return sb.ToString();
        }
    }
}
