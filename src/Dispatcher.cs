/*
 * Raises a touch event on the given element, except that a move event aimed at the touch's own
 * down element is dropped while that element is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALNOLIO.Multitouch
{
    internal static class Dispatcher
    {
        internal static void DispatchBasicEvent(TouchEventArgs e, IInputElement receiveObj)
        {
            if (e.RoutedEvent.Name == TouchEvent.TouchMoveEvent.Name &&
                e.DownObj == receiveObj)
            {
                var ui = receiveObj as UIElement;
                if (ui != null && ui.IsVisible == false)
                {
                    //ignore move event for invisible source object
                    return;
                }
            }
            receiveObj.RaiseEvent(e);
        }

    }
}
