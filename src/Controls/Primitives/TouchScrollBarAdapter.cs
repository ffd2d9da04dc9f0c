using RALNOLIO.Multitouch.Utility;
using System.Windows.Controls.Primitives;

namespace RALNOLIO.Multitouch.Controls.Primitives
{
    /// <summary>
    /// 觸控 ScrollBar 元素適配器。為了讓使用了自定義模板的ScrollBar可用。
    /// </summary>
    class TouchScrollBarAdapter : TouchUIElementAdapter<TouchScrollBar>
    {
        /// <summary>
        /// 創建 TouchScrollBar 元素適配器。
        /// </summary>
        /// <param name="elementAdapted">觸控化的 ScrollBar 元件。</param>
        public TouchScrollBarAdapter(TouchScrollBar elementAdapted) : base(elementAdapted) { }
    }
}
