using System.Windows;
using System.Windows.Controls.Primitives;
using RALNOLIO.Multitouch.Utility;

namespace RALNOLIO.Multitouch.Controls.Primitives
{
    /// <summary>
    /// 觸控 ButtonBase 元素適配器。為了給具有自定義模板的 ButtonBase 元素實現震盪等效果。
    /// </summary>
    /// <typeparam name="T">繼承了ButtonBase的觸控控件</typeparam>
    class TouchButtonBaseAdapter<T> : TouchUIElementAdapter<T> where T : ButtonBase, ITouchElement
    {
        /// <summary>
        /// 創建 TouchButtonBase 元素適配器
        /// </summary>
        /// <param name="elementAdapted">觸控化的 ButtonBase 元素。</param>
        public TouchButtonBaseAdapter(T elementAdapted)
            : base(elementAdapted)
        {
            // Touch clicks go through SingleClickGesture. Only ClickCount 1 acts: it raises
            // ButtonBase.Click with the adapter as source, then runs any Command.
            MultiTouch.EnableGesture(TouchElement, new SingleClickGesture(), new GestureHandler(OnGestureClick));
        }
        /// <summary>
        /// 單點事件響應代理。
        /// </summary>
        protected virtual void OnGestureClick(object sender, GestureEventArgs e)
        {
            // 只手指觸發一次單點
            if (e.ClickCount == 1)
            {
                // 在事件源上發送 Buttonbase 控制項的 Click 路由事件
                TouchElement.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, this));
                // 如果定義了 Command 屬性，則執行這個屬性
                CommandHelperWrapper.ExecuteCommandSource(TouchElement);
            }
        }
    }
}
