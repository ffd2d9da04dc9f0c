using System;
using System.Windows.Controls;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 当前手势状态枚举
    /// </summary>
    public enum GestureState
    {
        /// <summary>
        /// The values are fixed at 0, 1 and 2. ToString on each args class prints this state.
        /// </summary>
        Begin = 0, /* operation start */
        Progress = 1, /* during processing operation */
        End = 2		        /* operation end */
    }

    /// <summary>
    /// 几种手势接口（定义的多指操作是在被选定的元素上做）
    /// </summary>
    public interface IGestureBase
    {
        /// <summary>
        /// 获得指定UIElement的TouchAtom管理器
        /// </summary>
        TouchManager Manager { get; }

        /// <summary>
        /// 响应触控开始
        /// </summary>
        /// <param name="e">触控事件参数</param>
        void TouchDownHandler(TouchEventArgs e);

        /// <summary>
        /// 响应触控移动
        /// </summary>
        /// <param name="e">触控事件参数</param>
        void TouchMoveHandler(TouchEventArgs e);

        /// <summary>
        /// 响应触控释放
        /// </summary>
        /// <param name="e">触控事件参数</param>
        void TouchUpHandler(TouchEventArgs e);
    }
}
