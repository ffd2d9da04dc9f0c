/*
 * Binds one touch element to the multitouch gesture system for as long as the adapter lives. The
 * constructor registers a NullGesture with no handler on the element, and the finalizer removes
 * all gestures from it. Subclasses reach the element through TouchElement and add their own
 * gestures on top.
 */
using System.Windows;
using RALNOLIO.Multitouch.Utility;

namespace RALNOLIO.Multitouch.Controls
{
    /// <summary>
    /// 觸控式元素適配器。
    /// </summary>
    /// <typeparam name="T">觸控化GUI控件。須實現ITouchElement接口。</typeparam>
    class TouchUIElementAdapter<T> where T : UIElement, ITouchElement
    {
        private T _elementAdapted;

        /// <summary>
        /// 創建觸控式元素適配器。
        /// </summary>
        /// <param name="elementAdapted">觸控化GUI控件。</param>
        public TouchUIElementAdapter(T elementAdapted)
        {
            _elementAdapted = elementAdapted;
            MultiTouch.EnableGesture(_elementAdapted, new NullGesture(), null);
        }
        /// <summary>
        /// Runs on the finalizer thread when the adapter is collected. The null check covers a null
        /// element passed to the constructor.
        /// </summary>
        ~TouchUIElementAdapter()
        {
            if (_elementAdapted != null)
            {
                MultiTouch.DisableAllGesture(_elementAdapted);
            }
        }
        /// <summary>
        /// 獲取觸控化元件。
        /// </summary>
        public T TouchElement
        {
            get
            {
                return _elementAdapted;
            }
        }


        private static void CrackTranslateInput(System.Windows.IInputElement sender, System.Windows.Input.InputEventArgs e)
        {

            Dynamic<System.Windows.Input.CommandManager>.DynamicBase<StaticProc<System.Windows.Input.CommandManager, IInputElement, System.Windows.Input.InputEventArgs>>.Explicit.Static.Procedure.CreateDelegate("TranslateInput")(sender,e);

           
        }
    }
}
