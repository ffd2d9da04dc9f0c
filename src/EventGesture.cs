using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// A gesture that raises one event each time it is recognized.
    /// </summary>
    public abstract class EventGesture : BaseGesture
    {
        protected EventGesture(RoutedEvent gestureEvent)
        {
            GestureEvent = gestureEvent;
        }
    }
}
