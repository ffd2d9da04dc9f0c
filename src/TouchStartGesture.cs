/*
 * Raises TouchStartEvent at the position of the first finger to land.
 */
namespace RALNOLIO.Multitouch
{
    /// <summary> 
    /// 當收到單觸控點事件後，覺得消息手勢是否啟動的消息手勢
    /// </summary>
    public sealed class TouchStartGesture : EventGesture
    {
        /// <summary> 
        /// 構造器函數
        /// </summary>
        public TouchStartGesture() : base(TouchEvent.TouchStartEvent) { }

        /// <summary>
        /// 觸控幀方式處理函數
        /// </summary>
        /// <param name="e">觸點事件源觸點數據</param>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            // The new touch is already counted here, so 1 means it is the only finger down.
            if (Manager.TouchIDs.Count == 1)
            {
                RaiseGestureEvent(new GestureEventArgs(GestureEvent, e.X, e.Y));
            }
        }
    }
}
