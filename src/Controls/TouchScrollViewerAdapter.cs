using System.Windows;
using System.Windows.Controls.Primitives;

namespace RALNOLIO.Multitouch.Controls
{
    /// <summary>
    /// 觸控 ScrollViewer 元素適配器。
    /// </summary>
    class TouchScrollViewerAdapter : TouchUIElementAdapter<TouchScrollViewer>
    {
        /// <summary>
        /// 創建 TouchScrollViewer 元素適配器。
        /// </summary>
        /// <param name="elementAdapted">觸控化的 ScrollViewer 元件。</param>
        public TouchScrollViewerAdapter(TouchScrollViewer elementAdapted) : base(elementAdapted)
        {
            // Marks each single down as handled, so later handlers that honour Handled skip it.
            MultiTouch.EnableGesture(elementAdapted, new SingleDownGesture(), new GestureHandler(OnSingleDown));
        }



        /// <summary>
        /// 單點按下處理，將事件標記為已處理。
        /// </summary>
        public virtual void OnSingleDown(object o, GestureEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
            }
        }
    }
}
