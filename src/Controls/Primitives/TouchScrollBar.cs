using System.Windows.Controls.Primitives;

namespace RALNOLIO.Multitouch.Controls.Primitives
{
    /// <summary>
    /// 觸控 ScrollBar。
    /// </summary>
    public class TouchScrollBar : ScrollBar, ITouchElement
    {
        // 觸控元素適配器
        private TouchScrollBarAdapter _adapter;

        /// <summary>
        /// 創建觸控 ScrollBar。
        /// </summary>
        public TouchScrollBar()
        {
            _adapter = new TouchScrollBarAdapter(this);
        }

        /// <summary>
        /// 獲取或設置元件是否已被觸碰。
        /// </summary>
        public bool IsTouchOver { get; set; }

        /// <summary>
        /// 獲取或設置元件是否已被按下。
        /// </summary>
        public bool IsTouchPressed { get; set; }
    }
}
