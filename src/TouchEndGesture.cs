/*
 * Raises TouchEndEvent at the position of the last finger to lift.
 */
namespace RALNOLIO.Multitouch
{
    /// <summary> 
    /// 依附於在手勢手勢觸控止左狀態的消息手勢
    /// </summary>
    public sealed class TouchEndGesture : EventGesture
    {
        /// <summary> 
        /// 構造器函數
        /// </summary>
        public TouchEndGesture() : base(TouchEvent.TouchEndEvent) { }

        /// <summary>
        /// 觸控幀方式處理函數
        /// </summary>
        /// <param name="e">觸點事件源觸點數據</param>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            // The lifting touch is still counted here, so 1 means no fingers remain after it.
            if (Manager.TouchIDs.Count == 1)
            {
                RaiseGestureEvent(new GestureEventArgs(GestureEvent, e.X, e.Y));
            }
        }
    }
}
