/*
 * A WPF Button with three extra boolean dependency properties for touch state, whose touch input
 * is handled by a TouchButtonBaseAdapter created in the constructor. The adapter turns a
 * single-finger click gesture into this button's Click event and command. The touch flags here
 * only store state that templates can bind or trigger on.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace RALNOLIO.Multitouch.Controls
{
    /// <summary>
    /// 觸控按鈕
    /// </summary>
    public class TouchButton : Button, ITouchElement
    {
        // 觸控元素適配器
        private RALNOLIO.Multitouch.Controls.Primitives.TouchButtonBaseAdapter<TouchButton> _adapter;
        #region === 依賴屬性 ===
        /// <summary>
        /// All three are registered in the static constructor with a default of false and no change
        /// callbacks, so setting one triggers nothing beyond bindings and template triggers.
        /// </summary>
        private static readonly DependencyProperty IsInputOverProperty;
        private static readonly DependencyProperty IsTouchOverProperty;
        private static readonly DependencyProperty IsTouchPressedProperty;
        static TouchButton()
        {
            IsTouchOverProperty =
            DependencyProperty.Register("IsTouchOver", typeof(bool), typeof(TouchButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));
            IsInputOverProperty =
            DependencyProperty.Register("IsInputOver", typeof(bool), typeof(TouchButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));
            IsTouchPressedProperty =
            DependencyProperty.Register("IsTouchPressed", typeof(bool), typeof(TouchButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));
        }
        #endregion  === 依賴屬性 ===
        /// <summary>
        /// 創建觸控按鈕。
        /// </summary>
        public TouchButton()
        {
            // The field keeps the adapter reachable from the button. The adapter's finalizer
            // removes every gesture from this button when the adapter is collected.
            _adapter = new RALNOLIO.Multitouch.Controls.Primitives.TouchButtonBaseAdapter<TouchButton>(this);
        }

        /// <summary>
        /// 獲取或設置元件是否接受到了觸控事件。
        /// </summary>
        public bool IsInputOver
        {
            get { return (bool)GetValue(IsInputOverProperty); }
            set { SetValue(IsInputOverProperty, value); }
        }
        /// <summary>
        /// 獲取或設置元件是否已被觸碰。
        /// </summary>
        public bool IsTouchOver
        {
            get { return (bool)GetValue(IsTouchOverProperty); }
            // Setting IsTouchOver to either value also forces IsInputOver to true, and nothing
            // here sets it back to false. The side effect runs only through this CLR setter,
            // because XAML and bindings call SetValue directly.
            set { SetValue(IsTouchOverProperty, value); this.IsInputOver = true; }
        }
        /// <summary>
        /// 獲取或設置元件是否已被按下。
        /// </summary>
        public bool IsTouchPressed
        {
            get { return (bool)GetValue(IsTouchPressedProperty); }
            // The value is copied into ButtonBase.IsPressed, so templates keyed on IsPressed also
            // react to touch presses.
            set { SetValue(IsTouchPressedProperty, value); this.IsPressed = value; }
        }
    }
}
