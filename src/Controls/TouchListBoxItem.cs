using System.Windows.Controls;

namespace RALNOLIO.Multitouch.Controls
{
    /// <summary>
    /// TouchListBox's item container; a single down on it selects it.
    /// </summary>
    public class TouchListBoxItem : ListBoxItem, ITouchElement
    {
        // 觸控元素適配器
        private TouchListBoxItemAdapter _adapter;

        /// <summary>
        /// 創建觸控列表項。
        /// </summary>
        public TouchListBoxItem()
        {
            _adapter = new TouchListBoxItemAdapter(this);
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
