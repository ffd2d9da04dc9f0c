/*
 * Declares five raw touch events, for down, enter, leave, move and up, all using the standard
 * RoutedEventHandler signature.
 */
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 触控事件接口
    /// </summary>
    interface ITouchEvent
    {
        event RoutedEventHandler TouchDown;
        event RoutedEventHandler TouchEnter;
        event RoutedEventHandler TouchLeave;
        event RoutedEventHandler TouchMove;
        event RoutedEventHandler TouchUp;
    }
}
