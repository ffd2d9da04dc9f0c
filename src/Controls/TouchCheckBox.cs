/*
 * A CheckBox that takes touch. Its constructor creates a TouchCheckBoxAdapter bound to itself. The
 * touch pressed flag reads and writes the CheckBox's own IsPressed, while the touch over flag is
 * only stored.
 */
using System.Windows.Controls;

namespace RALNOLIO.Multitouch.Controls
{
    /// <summary>
    /// 觸控複選框。
    /// </summary>
    public class TouchCheckBox : CheckBox, ITouchElement
    {
        // 觸控元素適配器
        private TouchCheckBoxAdapter _adapter;

        /// <summary>
        /// 創建觸控複選框。
        /// </summary>
        public TouchCheckBox()
        {
            _adapter = new TouchCheckBoxAdapter(this);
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
            set { IsPressed = value; }
        }
    }
}
