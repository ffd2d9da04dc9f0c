/*
 * Keeps an element's touch-over and touch-pressed flags in step with the touches over it, without
 * taking touch events for itself. Init leaves the manager's touch events unhandled and, when the
 * object implements ITouchElement, subscribes to enter and leave. TouchOverIDs holds each distinct
 * ID that has entered and not left. The element counts as pressed when any of those IDs is also in
 * the manager's TouchIDs. Frame updates are switched off, so all work happens in the two handlers.
 */
using System.Collections.ObjectModel;
using RALNOLIO.Multitouch.Controls;

namespace RALNOLIO.Multitouch
{
    class NullGesture : BaseGesture
    {
        /// <summary>
        /// Null when Obj does not implement ITouchElement, which turns both handlers into no-ops.
        /// </summary>
        private ITouchElement touchElement;


        public Collection<int> TouchOverIDs { get; private set; }

        public NullGesture()
        {
            TouchOverIDs = new Collection<int>();
        }

        ~NullGesture()
        {
            if (touchElement != null)
            {
                if (Obj != null)
                {
                    Obj.RemoveHandler(TouchEvent.TouchEnterEvent, new TouchHandler(OnTouchEnter));
                    Obj.RemoveHandler(TouchEvent.TouchLeaveEvent, new TouchHandler(OnTouchLeave));
                }
                touchElement = null;
            }
            if (TouchOverIDs != null)
            {
                TouchOverIDs.Clear();
                TouchOverIDs = null;
            }
        }

        internal override void Init(TouchManager manager)
        {
            base.Init(manager);
            // Leaving events unhandled lets other gestures and elements still receive the same
            // touches.
            manager.IsTouchEventHandled = false;
            touchElement = Obj as ITouchElement;
            if (touchElement != null)
            {
                Obj.AddHandler(TouchEvent.TouchEnterEvent, new TouchHandler(OnTouchEnter));
                Obj.AddHandler(TouchEvent.TouchLeaveEvent, new TouchHandler(OnTouchLeave));
            }
        }

        private void OnTouchEnter(object sender, TouchEventArgs e)
        {
            // A second enter with an ID already listed is ignored, so each touch is counted once.
            if (touchElement != null && !TouchOverIDs.Contains(e.TouchID))
            {
                TouchOverIDs.Add(e.TouchID);
                touchElement.IsTouchOver = true;
                CheckIfTouchPress();
            }
        }

        private void OnTouchLeave(object sender, TouchEventArgs e)
        {
            if (touchElement != null && TouchOverIDs.Contains(e.TouchID))
            {
                TouchOverIDs.Remove(e.TouchID);
                // Only when the last touch leaves are both flags cleared; otherwise pressed is
                // rechecked against the remaining IDs.
                if (TouchOverIDs.Count == 0)
                {
                    touchElement.IsTouchOver = false;
                    touchElement.IsTouchPressed = false;
                }
                else
                {
                    CheckIfTouchPress();
                }
            }
        }

        private void CheckIfTouchPress()
        {
            TouchManager manager = Manager;
            if (manager != null)
            {
                // Example: TouchOverIDs {3, 7} and manager IDs {5, 7} match on 7, so pressed
                // becomes true and the loop stops.
                for (int i = 0; i < manager.TouchIDs.Count; i++)
                {
                    if (TouchOverIDs.Contains(manager.TouchIDs[i]))
                    {
                        touchElement.IsTouchPressed = true;
                        return;
                    }
                }
            }
            // Reached when there is no manager or no ID matches.
            touchElement.IsTouchPressed = false;
        }

        internal override bool IsOnFrameEnabled()
        {
            return false;
        }
    }
}
