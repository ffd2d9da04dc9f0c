/*
 * A WPF ScrollViewer that carries touch state: an IsInputOver property, plus read-only IsTouchOver
 * and IsTouchPressed properties that are written only through ITouchElement. Each touch property
 * forwards its changes to an empty protected virtual hook. The constructor creates a
 * TouchScrollViewerAdapter for the instance.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RALNOLIO.Multitouch.Utility;
using RALNOLIO.Multitouch.Controls.Primitives;

namespace RALNOLIO.Multitouch.Controls
{
    public class TouchScrollViewer : ScrollViewer, ITouchElement
    {
        private TouchScrollViewerAdapter _adapter;

        public TouchScrollViewer()
        {
            _adapter = new TouchScrollViewerAdapter(this);        
        }

        static TouchScrollViewer()
        {
            // Points the default style lookup at this type, so the template comes from a style
            // keyed by TouchScrollViewer rather than from ScrollViewer's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchScrollViewer), new FrameworkPropertyMetadata(typeof(TouchScrollViewer)));
            IsInputOverProperty = DependencyProperty.Register("IsInputOver", typeof(bool), typeof(TouchScrollViewer),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));
        }

        #region IsInputOver

        private static readonly DependencyPropertyKey IsInputOverPropertyKey;
        public static readonly DependencyProperty IsInputOverProperty;

        public bool IsInputOver
        {
            get { return (bool)GetValue(IsInputOverProperty); }
            set { SetValue(IsInputOverProperty, value); }
        }

        #endregion

        #region ITouchElement

        /// <summary>
        /// The attributes keep this member out of designer property grids while marking it
        /// bindable.
        /// </summary>
        [
        Category("Appearance"),
        Bindable(true),
        Browsable(false),
        ]
        bool ITouchElement.IsTouchOver
        {
            get { return (bool)GetValue(IsTouchOverProperty); }
            set
            {
                // True is stored as a local value through the key; false clears it, so the
                // property falls back to its default false with no local value held.
                if (value) SetValue(IsTouchOverPropertyKey, value);
                else ClearValue(IsTouchOverPropertyKey);
            }
        }

        private static readonly DependencyPropertyKey IsTouchOverPropertyKey = DependencyProperty.RegisterReadOnly("IsTouchOver", typeof(bool), typeof(TouchScrollViewer), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsTouchOverPropertyChanged)));
        public static readonly DependencyProperty IsTouchOverProperty = IsTouchOverPropertyKey.DependencyProperty;
        private static void OnIsTouchOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TouchScrollViewer)d).OnTouchOverChanged(e);
        }
        /// <summary>
        /// Empty hook for subclasses; e.OldValue and e.NewValue carry the bools.
        /// </summary>
        protected virtual void OnTouchOverChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        [
        Category("Appearance"),
        Bindable(true),
        Browsable(false),
        ]
        bool ITouchElement.IsTouchPressed
        {
            get { return (bool)GetValue(IsTouchPressedProperty); }
            // Unlike IsTouchOver, false is stored as a local value rather than cleared.
            set { SetValue(IsTouchPressedPropertyKey, value); }
        }
        private static readonly DependencyPropertyKey IsTouchPressedPropertyKey = DependencyProperty.RegisterReadOnly("IsTouchPressed", typeof(bool), typeof(TouchScrollViewer), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsTouchPressedPropertyChanged)));
        public static readonly DependencyProperty IsTouchPressedProperty = IsTouchPressedPropertyKey.DependencyProperty;
        private static void OnIsTouchPressedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TouchScrollViewer)d).OnTouchPressedChanged(e);
        }
        /// <summary>
        /// Called after every IsTouchPressed change.
        /// </summary>
        protected virtual void OnTouchPressedChanged(DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
    }
}
