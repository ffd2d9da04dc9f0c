using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// A gesture that lasts: its events come in runs of consecutive frames, marked Begin, then
    /// Progress, and closed by an End on the first frame without an event.
    /// </summary>
    public abstract class DurativeGesture : BaseGesture
    {
        /// <summary>
        /// The last event of the running run, or null when no run is open.
        /// </summary>
        private BaseGestureEventArgs lastStateArgs;

        protected DurativeGesture(RoutedEvent gestureEvent)
        {
            GestureEvent = gestureEvent;
        }

        /// <summary>
        /// Raises args as Begin, or as Progress when the previous event came in this frame or the
        /// one before.
        /// </summary>
        protected void RaiseStateEvent(BaseGestureEventArgs args)
        {
            if (lastStateArgs != null && args.FrameID - lastStateArgs.FrameID <= 1)
            {
                args.GestureState = GestureState.Progress;
            }
            else
            {
                args.GestureState = GestureState.Begin;
            }
            lastStateArgs = args;
            RaiseGestureEvent(args);
        }

        /// <summary>
        /// Ends the open run on the first frame that had no event, raising its last event again
        /// with the End state.
        /// </summary>
        protected internal override void OnFrame(long frameID)
        {
            if (lastStateArgs != null && frameID > lastStateArgs.FrameID)
            {
                BaseGestureEventArgs endArgs = lastStateArgs;
                lastStateArgs = null;
                endArgs.FrameID = frameID;
                endArgs.GestureState = GestureState.End;
                endArgs.Handled = false;
                RaiseGestureEvent(endArgs);
            }
        }
    }
}
