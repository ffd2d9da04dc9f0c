using System.Windows.Controls.Primitives;

namespace RALNOLIO.Multitouch.Controls.Primitives
{
    /// <summary>
    /// 觸控 RepeatButton。
    /// </summary>
    public class TouchRepeatButton : RepeatButton, ITouchElement
    {
        // 觸控元素適配器
        private TouchRepeatButtonAdapter _adapter;

        /// <summary>
        /// 創建觸控 RepeatButton。
        /// </summary>
        public TouchRepeatButton()
        {
            _adapter = new TouchRepeatButtonAdapter(this);
        }

        /// <summary>
        /// 獲取或設置元件是否已被觸碰。
        /// </summary>
        public bool IsTouchOver { get; set; }

        /// <summary>
        /// 獲取或設置元件是否已被按下。
        /// </summary>
        public bool IsTouchPressed
        {
            get { return IsPressed; }
            // Mirrored into ButtonBase.IsPressed so the pressed state follows touch.
            set { IsPressed = value; }
        }
    }
}
