/*
 * Extends the WPF Thumb with touch state and touch gesture events. The static constructor
 * registers IsInputOver, the read-only IsTouchDragging, IsTouchRotating and IsTouchScaling
 * properties, and nine bubbling routed events for the start, delta and end of drag, rotate and
 * scale. IsTouchOver and IsTouchPressed are registered by field initializers and written only
 * through ITouchElement. Each read-only property is written through its private key, and every
 * change callback forwards to a protected virtual hook that is empty here, so subclasses react by
 * overriding. Each instance creates a TouchThumbAdapter for itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RALNOLIO.Multitouch.Controls.Primitives
{
    public class TouchThumb : Thumb, ITouchElement
    {
        public TouchThumb()
        {
            // The adapter is handed this thumb at construction and kept in _adapter.
            _adapter = new TouchThumbAdapter(this);        
        }

        /// <summary>
        /// Static field initializers run before this body, so IsTouchOver and IsTouchPressed are
        /// already registered here; the remaining fields have no initializers and are assigned
        /// below.
        /// </summary>
        static TouchThumb()
        {
            IsInputOverProperty = DependencyProperty.Register("IsInputOver", typeof(bool), typeof(TouchThumb),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));
            IsTouchDraggingPropertyKey = DependencyProperty.RegisterReadOnly("IsTouchDragging", typeof(bool), typeof(TouchThumb),
                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsTouchDraggingPropertyChanged)));
            // The public identifier is taken from the key after RegisterReadOnly; any read of
            // IsTouchDraggingProperty before this assignment would see null.
            IsTouchDraggingProperty = IsTouchDraggingPropertyKey.DependencyProperty;
            IsTouchRotatingPropertyKey = DependencyProperty.RegisterReadOnly("IsTouchRotating", typeof(bool), typeof(TouchThumb),
                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsTouchRotatingPropertyChanged)));
            IsTouchRotatingProperty = IsTouchRotatingPropertyKey.DependencyProperty;
            IsTouchScalingPropertyKey = DependencyProperty.RegisterReadOnly("IsTouchScaling", typeof(bool), typeof(TouchThumb),
                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsTouchScalingPropertyChanged)));
            IsTouchScalingProperty = IsTouchScalingPropertyKey.DependencyProperty;

            // WPF rejects a second registration of the same event name on the same owner type, so
            // each name here must stay unique.
            TouchDragStartedEvent = RegisterEvent("TouchDragStarted", typeof(DragHandler));
            TouchDragDeltaEvent = RegisterEvent("TouchDragDelta", typeof(DragHandler));
            TouchDragCompletedEvent = RegisterEvent("TouchDragCompleted", typeof(DragHandler));
            TouchRotateStartedEvent = RegisterEvent("TouchRotateStarted", typeof(RotateHandler));
            TouchRotateDeltaEvent = RegisterEvent("TouchRotateDelta", typeof(RotateHandler));
            TouchRotateCompletedEvent = RegisterEvent("TouchRotateCompleted", typeof(RotateHandler));
            TouchScaleStartedEvent = RegisterEvent("TouchScaleStarted", typeof(ZoomHandler));
            TouchScaleDeltaEvent = RegisterEvent("TouchScaleDelta", typeof(ZoomHandler));
            TouchScaleCompletedEvent = RegisterEvent("TouchScaleCompleted", typeof(ZoomHandler));
        }

        /// <summary>
        /// Every event gets bubble routing and TouchThumb as owner, so it travels from the thumb up
        /// through its ancestors.
        /// </summary>
        private static RoutedEvent RegisterEvent(string name, System.Type handlerType)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, handlerType, typeof(TouchThumb));
        }
        
        #region WPF 4 compatibility
        /// <summary>
        /// Registered in the static constructor, with the drag, rotate and scale properties and
        /// routed events below. IsInputOver is a plain property; its key stays unused.
        /// </summary>
        private static readonly DependencyPropertyKey IsInputOverPropertyKey;
        public static readonly DependencyProperty IsInputOverProperty;
        /// <summary>
        /// The getter and setter use IsInputOverProperty directly.
        /// </summary>
        public bool IsInputOver
        {
            get { return (bool)GetValue(IsInputOverProperty); }
            set { SetValue(IsInputOverProperty, value); }
        }
        #endregion

        #region ITouchElement
        /// <summary>
        /// Explicit interface member: code must cast to ITouchElement to write it, and the setter
        /// passes the private key, so the read-only registration still blocks SetValue on
        /// IsTouchOverProperty from outside.
        /// </summary>
        bool ITouchElement.IsTouchOver
        {
            get { return (bool)GetValue(IsTouchOverProperty); }
            set { SetValue(IsTouchOverPropertyKey, value); }
        }
        /// <summary>
        /// Must stay above IsTouchOverProperty's initializer, which reads this key; initializers
        /// run in textual order. A change calls OnIsTouchOverPropertyChanged, which casts the
        /// sender to TouchThumb, the owner type the property is registered for.
        /// </summary>
        private static readonly DependencyPropertyKey IsTouchOverPropertyKey = DependencyProperty.RegisterReadOnly("IsTouchOver", typeof(bool), typeof(TouchThumb), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsTouchOverPropertyChanged)));
        public static readonly DependencyProperty IsTouchOverProperty = IsTouchOverPropertyKey.DependencyProperty;
        private static void OnIsTouchOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TouchThumb)d).OnTouchOverChanged(e);
        }
        /// <summary>
        /// Empty hook for subclasses; e.OldValue and e.NewValue carry the bools.
        /// </summary>
        protected virtual void OnTouchOverChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        bool ITouchElement.IsTouchPressed
        {
            get { return (bool)GetValue(IsTouchPressedProperty); }
            set { SetValue(IsTouchPressedPropertyKey, value); }
        }
        /// <summary>
        /// Registered like IsTouchOver, with a default of false; changes reach
        /// OnTouchPressedChanged.
        /// </summary>
        private static readonly DependencyPropertyKey IsTouchPressedPropertyKey = DependencyProperty.RegisterReadOnly("IsTouchPressed", typeof(bool), typeof(TouchThumb), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsTouchPressedPropertyChanged)));
        public static readonly DependencyProperty IsTouchPressedProperty = IsTouchPressedPropertyKey.DependencyProperty;
        private static void OnIsTouchPressedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TouchThumb)d).OnTouchPressedChanged(e);
        }
        protected virtual void OnTouchPressedChanged(DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region IsTouchDragging

        /// <summary>
        /// The public setter writes through IsTouchDraggingPropertyKey.
        /// </summary>
        public bool IsTouchDragging
        {
            get { return (bool)GetValue(IsTouchDraggingProperty); }
            // Because the setter holds the key, any code can set this property on an instance,
            // while style setters and bindings still cannot target a read-only property.
            set { SetValue(IsTouchDraggingPropertyKey, value); }
        }
        private static readonly DependencyPropertyKey IsTouchDraggingPropertyKey;
        public static readonly DependencyProperty IsTouchDraggingProperty;
        private static void OnIsTouchDraggingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TouchThumb)d).OnTouchDraggingChanged(e);
        }
        protected virtual void OnTouchDraggingChanged(DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region IsTouchRotating

        /// <summary>
        /// Same pattern as IsTouchDragging: public setter through the key, changes routed to
        /// OnTouchRotatingChanged.
        /// </summary>
        public bool IsTouchRotating
        {
            get { return (bool)GetValue(IsTouchRotatingProperty); }
            set { SetValue(IsTouchRotatingPropertyKey, value); }
        }
        private static readonly DependencyPropertyKey IsTouchRotatingPropertyKey;
        public static readonly DependencyProperty IsTouchRotatingProperty;
        private static void OnIsTouchRotatingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TouchThumb)d).OnTouchRotatingChanged(e);
        }
        protected virtual void OnTouchRotatingChanged(DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region IsTouchScaling

        /// <summary>
        /// Same pattern again, with changes routed to OnTouchScalingChanged.
        /// </summary>
        public bool IsTouchScaling
        {
            get { return (bool)GetValue(IsTouchScalingProperty); }
            set { SetValue(IsTouchScalingPropertyKey, value); }
        }
        private static readonly DependencyPropertyKey IsTouchScalingPropertyKey;
        public static readonly DependencyProperty IsTouchScalingProperty;
        private static void OnIsTouchScalingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TouchThumb)d).OnTouchScalingChanged(e);
        }
        protected virtual void OnTouchScalingChanged(DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        private TouchThumbAdapter _adapter;
        #region Events
        /// <summary>
        /// Assigned once in the static constructor; there are no CLR event wrappers here, so
        /// handlers attach through AddHandler or EventSetter with these identifiers and a
        /// DragHandler delegate.
        /// </summary>
        public static readonly RoutedEvent TouchDragStartedEvent;
        public static readonly RoutedEvent TouchDragDeltaEvent;
        public static readonly RoutedEvent TouchDragCompletedEvent;

        /// <summary>
        /// Rotation events expect a RotateHandler delegate.
        /// </summary>
        public static readonly RoutedEvent TouchRotateStartedEvent;
        public static readonly RoutedEvent TouchRotateDeltaEvent;
        public static readonly RoutedEvent TouchRotateCompletedEvent;

        /// <summary>
        /// Scale events expect a ZoomHandler delegate.
        /// </summary>
        public static readonly RoutedEvent TouchScaleStartedEvent;
        public static readonly RoutedEvent TouchScaleDeltaEvent;
        public static readonly RoutedEvent TouchScaleCompletedEvent;
        #endregion

    }
}
