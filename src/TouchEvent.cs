/*
 * Registers the library's routed events once, as static readonly fields whose owner type is
 * TouchEvent. The raw touch events bubble up the element tree and use TouchHandler. The
 * gesture-level events use Direct routing, so only the element an event is raised on sees it, and
 * each registration names the delegate that matches its argument class. Gesture classes pass these
 * fields to their base constructors to choose the event they raise.
 */
using System.Windows;
using System.Windows.Controls;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 事件
    /// </summary>
    public static class TouchEvent
    {
        #region Touch级别事件
        /// <summary>
        /// WPF throws if the same name is registered twice for one owner type, so every name string
        /// in this class must stay unique.
        /// </summary>
        public static readonly RoutedEvent TouchDownEvent = EventManager.RegisterRoutedEvent
            ("TOUCH_DOWN", RoutingStrategy.Bubble, typeof(TouchHandler), typeof(TouchEvent));
        public static readonly RoutedEvent TouchMoveEvent = EventManager.RegisterRoutedEvent
            ("TOUCH_MOVE", RoutingStrategy.Bubble, typeof(TouchHandler), typeof(TouchEvent));
        public static readonly RoutedEvent TouchUpEvent = EventManager.RegisterRoutedEvent
            ("TOUCH_UP", RoutingStrategy.Bubble, typeof(TouchHandler), typeof(TouchEvent));
        public static readonly RoutedEvent TouchEnterEvent = EventManager.RegisterRoutedEvent
            ("TOUCH_ENTER", RoutingStrategy.Bubble, typeof(TouchHandler), typeof(TouchEvent));
        public static readonly RoutedEvent TouchLeaveEvent = EventManager.RegisterRoutedEvent
            ("TOUCH_LEAVE", RoutingStrategy.Bubble, typeof(TouchHandler), typeof(TouchEvent));
        public static readonly RoutedEvent TouchClickEvent = EventManager.RegisterRoutedEvent
            ("TOUCH_CLICK", RoutingStrategy.Bubble, typeof(TouchHandler), typeof(TouchEvent));
        /// <summary>
        /// The click and double-click registrations follow the same bubbling pattern as the other
        /// raw touch events.
        /// </summary>
        public static readonly RoutedEvent TouchDoubleClickEvent = EventManager.RegisterRoutedEvent
            ("TOUCH_DOUBLECLICK", RoutingStrategy.Bubble, typeof(TouchHandler), typeof(TouchEvent));
        #endregion

        #region UI交互级别事件
        /// <summary>
        /// SingleDownGesture raises this event after its delay.
        /// </summary>
        public static readonly RoutedEvent SingleDownEvent = EventManager.RegisterRoutedEvent
            ("SINGLEDOWN", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        /// <summary>
        /// SingleMoveGesture raises this event, and ManipulateEventArgs.AddChild counts children
        /// that carry it as a translation.
        /// </summary>
        public static readonly RoutedEvent SingleMoveEvent = EventManager.RegisterRoutedEvent
            ("SINGLEMOVE", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        public static readonly RoutedEvent SingleUpEvent = EventManager.RegisterRoutedEvent
            ("SINGLEUP", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));

        public static readonly RoutedEvent SingleClickEvent = EventManager.RegisterRoutedEvent
            ("SINGLECLICK", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        public static readonly RoutedEvent SingleTouchEvent = EventManager.RegisterRoutedEvent
            ("SINGLETOUCH", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));

        public static readonly RoutedEvent TouchStartEvent = EventManager.RegisterRoutedEvent
            ("TOUCHSTART", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        public static readonly RoutedEvent TouchEndEvent = EventManager.RegisterRoutedEvent
            ("TOUCHEND", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));

        public static readonly RoutedEvent SecondDownEvent = EventManager.RegisterRoutedEvent
            ("SECONDDOWN", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        /// <summary>
        /// SecondUpGesture raises this event after its delay.
        /// </summary>
        public static readonly RoutedEvent SecondUpEvent = EventManager.RegisterRoutedEvent
            ("SECONDUP", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        public static readonly RoutedEvent SecondClickEvent = EventManager.RegisterRoutedEvent
            ("SECONDCLICK", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));

        public static readonly RoutedEvent DualDownEvent = EventManager.RegisterRoutedEvent
            ("DUALDOWN", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        public static readonly RoutedEvent DualUpEvent = EventManager.RegisterRoutedEvent
            ("DUALUP", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        public static readonly RoutedEvent DualTouchEvent = EventManager.RegisterRoutedEvent
            ("DUALTOUCH", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        /// <summary>
        /// ManipulateEventArgs casts children that carry this event to DragMoveEventArgs, so args
        /// raised with it must be of that class.
        /// </summary>
        public static readonly RoutedEvent DualMoveEvent = EventManager.RegisterRoutedEvent
            ("DUALMOVE", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));

        public static readonly RoutedEvent OnePauseOneMoveEvent = EventManager.RegisterRoutedEvent
            ("ONEPAUSEONEMOVE", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));

        /// <summary>
        /// TempFlickGesture raises this event with FlickEventArgs.
        /// </summary>
        public static readonly RoutedEvent FlickEvent = EventManager.RegisterRoutedEvent
            ("FLICK", RoutingStrategy.Direct, typeof(FlickHandler), typeof(TouchEvent));
        /// <summary>
        /// ManipulateEventArgs casts children that carry this event to RotateEventArgs and adds
        /// their Degree.
        /// </summary>
        public static readonly RoutedEvent RotateEvent = EventManager.RegisterRoutedEvent
            ("ROTATE", RoutingStrategy.Direct, typeof(RotateHandler), typeof(TouchEvent));
        /// <summary>
        /// DragMoveGesture raises this event every frame while touches are tracked.
        /// </summary>
        public static readonly RoutedEvent DragMoveEvent = EventManager.RegisterRoutedEvent
            ("DRAGMOVE", RoutingStrategy.Direct, typeof(DragHandler), typeof(TouchEvent));
        /// <summary>
        /// ManipulateEventArgs casts children that carry this event to ZoomEventArgs and multiplies
        /// their ZoomFactor.
        /// </summary>
        public static readonly RoutedEvent ZoomEvent = EventManager.RegisterRoutedEvent
            ("ZOOM", RoutingStrategy.Direct, typeof(ZoomHandler), typeof(TouchEvent));
        /// <summary>
        /// Manipulate args carry one frame's move, scale and rotation deltas and the rotation
        /// centre, so one handler can see the combined change.
        /// </summary>
        public static readonly RoutedEvent ManipulateEvent = EventManager.RegisterRoutedEvent
            ("MANIPULATE", RoutingStrategy.Direct, typeof(ManipulateHandler), typeof(TouchEvent));

        public static readonly RoutedEvent DualClickEvent = EventManager.RegisterRoutedEvent
            ("DUALCLICK", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));

        /// <summary>
        /// The multi-touch registrations use GestureHandler, the same delegate as the single-touch
        /// and dual-touch ones.
        /// </summary>
        public static readonly RoutedEvent MultiDownEvent = EventManager.RegisterRoutedEvent
            ("MULTIDOWN", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        public static readonly RoutedEvent MultiMoveEvent = EventManager.RegisterRoutedEvent
            ("MULTIMOVE", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        public static readonly RoutedEvent MultiUpEvent = EventManager.RegisterRoutedEvent
            ("MULTIUP", RoutingStrategy.Direct, typeof(GestureHandler), typeof(TouchEvent));
        #endregion
    }
}
