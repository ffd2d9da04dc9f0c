using System.Windows;
using RALNOLIO.Multitouch.Utility;

namespace RALNOLIO.Multitouch.Controls.Primitives
{
    /// <summary>
    /// 觸控 RepeatButton 元素適配器。
    /// </summary>
    class TouchRepeatButtonAdapter : TouchButtonBaseAdapter<TouchRepeatButton>
    {
        /// <summary>
        /// 創建 TouchRepeatButton 元素適配器。
        /// </summary>
        /// <param name="elementAdapted">觸控RepeatButton元素適配器。</param>
        public TouchRepeatButtonAdapter(TouchRepeatButton elementAdapted) : base(elementAdapted)
        {
            // RepeatButton's own timer repeats Click while the button is pressed: it runs from the
            // first finger down to the last finger up.
            MultiTouch.EnableGesture(elementAdapted, new TouchStartGesture(), new GestureHandler((sender, e) => StartTimerHack()));
            MultiTouch.EnableGesture(elementAdapted, new TouchEndGesture(), new GestureHandler((sender, e) => StopTimerHack()));
        }


        #region === Hack ===
        // 嘗試使用Hack的方式解決問題

        private void StartTimerHack()
        {
            // Calls RepeatButton's non-public StartTimer by name on the element. It breaks if that
            // member is renamed.
            Dynamic<System.Windows.Controls.Primitives.RepeatButton>.DynamicBase<Proc<
                System.Windows.Controls.Primitives.RepeatButton>>.Explicit.Instance.Procedure.CreateDelegate("StartTimer")(this.TouchElement);
        }
        private void StopTimerHack()
        {
            // Calls RepeatButton's non-public StopTimer by name, the counterpart of
            // StartTimerHack.
            Dynamic<System.Windows.Controls.Primitives.RepeatButton>.DynamicBase<Proc<
                System.Windows.Controls.Primitives.RepeatButton>>.Explicit.Instance.Procedure.CreateDelegate("StopTimer")(this.TouchElement);
        }
        #endregion === Hack ===
    }
}
