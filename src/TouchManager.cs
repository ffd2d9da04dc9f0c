/*
 * TouchManager tracks the touches that begin on one input element and passes them to the gestures
 * registered with it. Init hooks TouchDown, TouchMove and TouchUp on the element. TouchDown stores
 * the touch ID and a new BlobInfo at the same index of two parallel collections. TouchMove and
 * TouchUp refresh that blob through UpdateCaptureTouchInfor, then call the matching handler on
 * every gesture in GestureList, and TouchUp removes the ID and blob together. GestureList and
 * HandlerList are likewise paired by index, so each gesture's routed-event handler can be removed
 * later.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// TouchManager class, user can get touchpoints, touchIDs and use addGesture etc.
    /// </summary>
    public sealed class TouchManager
    {
        /// <summary>
        /// Index i here belongs to the touch at index i in TouchIDs; the two are always added and
        /// removed together.
        /// </summary>
        internal Collection<BlobInfo> Blobs
        {
            get { return blobs; }
        }

        public Collection<int> TouchIDs
        {
            get;
            private set;
        }
        public IInputElement Obj
        {
            get;
            internal set;
        }
        /// <summary>
        /// Starts as true; while true, each processed touch event gets its Handled flag set.
        /// </summary>
        internal bool IsTouchEventHandled
        {
            get;
            set;
        }
        #region constructor and destructor
        /// <summary>
        /// TouchIDs must exist before Init hooks the handlers, since every touch handler reads it.
        /// </summary>
        internal TouchManager(IInputElement obj)
        {
            TouchIDs = new Collection<int>();
            IsTouchEventHandled = true;
            Init(obj);
        }

        ~TouchManager()
        {
        }

        /// <summary>
        /// RemoveHandler runs first because it needs Obj, which is cleared at the end; afterwards
        /// TouchIDs and blobs are null.
        /// </summary>
        internal void Dispose()
        {
            RemoveHandler();

            if (TouchIDs != null)
            {
                TouchIDs.Clear();
            }
            if (blobs != null)
            {
                blobs.Clear();
            }
            TouchIDs = null;
            blobs = null;
            Obj = null;
        }
        #endregion
        #region private methods

        internal void RemoveHandler()
        {
            if (Obj != null)
            {
                // New delegate instances still match the ones added in Init, because delegates
                // compare equal when target and method are the same.
                Obj.RemoveHandler(TouchEvent.TouchDownEvent, new TouchHandler(this.TouchDown));
                Obj.RemoveHandler(TouchEvent.TouchMoveEvent, new TouchHandler(this.TouchMove));
                Obj.RemoveHandler(TouchEvent.TouchUpEvent, new TouchHandler(this.TouchUp));
            }
        }

        internal void Init(IInputElement obj)
        {
            // Unhooking first lets Init move the manager to another element; with a null argument
            // the old element is already unhooked when the exception is thrown.
            RemoveHandler();
            if (obj == null)
            {
                throw new ArgumentNullException();
            }
            Obj = obj;
            Obj.AddHandler(TouchEvent.TouchMoveEvent, new TouchHandler(this.TouchMove));
            Obj.AddHandler(TouchEvent.TouchDownEvent, new TouchHandler(this.TouchDown));
            Obj.AddHandler(TouchEvent.TouchUpEvent, new TouchHandler(this.TouchUp));
        }

        /***
         * Blobs that were not updated up to the given frame are moved to that frame
         * and marked as not moving.
         * */


        internal void UpdateTouchPauseBlob(long frameID)
        {
            // Example: with frameID 12, a blob last seen at frame 10 becomes frame 12 and not
            // moving, while a blob already at 12 is left alone.
            if (blobs != null)
            {
                for (int i = 0, icount = blobs.Count; i < icount; i++)
                {
                    BlobInfo blob = blobs[i];
                    if (blob != null && blob.FrameID < frameID)
                    {
                        blob.FrameID = frameID;
                        blob.IsMoving = false;
                    }
                }
            }
        }
        internal GestureCollection GestureList = new GestureCollection();
        private DelegateCollection HandlerList = new DelegateCollection();
        private Collection<BlobInfo> blobs = new Collection<BlobInfo>();
        #endregion
        #region touch event
        internal void TouchDown(Object sender, TouchEventArgs e)
        {
            // A repeated down for a tracked ID is ignored completely: no blob, no gesture call,
            // and Handled is not set.
            if (TouchIDs.IndexOf(e.TouchID) >= 0)
            {
                return; //the touch already start capture
            }
            /*
                capture touchid
            * */
            TouchIDs.Add(e.TouchID);
            blobs.Add(new BlobInfo(e));
            TouchDownHandler(e);
            if (IsTouchEventHandled)
            {
                e.Handled = IsTouchEventHandled;
            }

        }

        private void TouchDownHandler(TouchEventArgs e)
        {
            for (int i = 0; i < GestureList.Count; i++)
            {
                GestureList[i].InvokeTouchHandler(GestureList[i].TouchDownHandler, e);
            }
        }


        internal void TouchMove(Object sender, TouchEventArgs e)
        {
            // A move is used only if it has a DownObj and its ID was captured by TouchDown here.
            if (e.DownObj != null)
            {
                if (UpdateCaptureTouchInfor(e))
                {
                    TouchMoveHandler(e);
                    if (IsTouchEventHandled)
                    {
                        e.Handled = IsTouchEventHandled;
                    }
                }
            }

        }

        private void TouchMoveHandler(TouchEventArgs e)
        {
            for (int i = 0; i < GestureList.Count; i++)
            {
                GestureList[i].InvokeTouchHandler(GestureList[i].TouchMoveHandler, e);
            }
        }

        internal void TouchUp(Object sender, TouchEventArgs e)
        {
            // Gestures see the up while the touch is still tracked and its blob holds the final
            // position; the ID and blob are removed only afterwards.
            if (UpdateCaptureTouchInfor(e))
            {
                TouchUpHandler(e);
                for (int i = TouchIDs.Count - 1; i >= 0; i--)
                {
                    if (TouchIDs[i].Equals(e.TouchID))
                    {
                        // Removing the same index from both collections keeps them aligned.
                        TouchIDs.RemoveAt(i);
                        blobs.RemoveAt(i);
                        break;
                    }
                }
            }
            // Runs even for an up whose ID was never tracked.
            if (IsTouchEventHandled)
            {
                e.Handled = IsTouchEventHandled; //当前的所有的触摸交由它处理光
            }

        }

        private void TouchUpHandler(TouchEventArgs e)
        {
            for (int i = 0; i < GestureList.Count; i++)
            {
                GestureList[i].InvokeTouchHandler(GestureList[i].TouchUpHandler, e);
            }
        }
        #endregion

        public BlobInfo GetBlobInfo(int touchID)
        {
            // An unknown ID gives index -1, so the indexer throws ArgumentOutOfRangeException.
            return blobs[TouchIDs.IndexOf(touchID)];
        }

        private bool UpdateCaptureTouchInfor(TouchEventArgs e)
        {
            if (TouchIDs != null && TouchIDs.IndexOf(e.TouchID) >= 0)
            {
                BlobInfo blob = GetBlobInfo(e.TouchID);
                // The old position is saved before being overwritten: X 100 followed by an event
                // at 105 leaves LastX 100 and X 105.
                blob.LastX = blob.X;
                blob.LastY = blob.Y;
                blob.X = e.X;
                blob.Y = e.Y;
                blob.FrameID = e.FrameID;
                blob.Width = e.Width;
                blob.Height = e.Height;
                blob.IsMoving = e.IsMoving;
                blob.IsTimeSpanMoving = e.IsTimeSpanMoving;
                blob.DownObj = e.DownObj;
                // The event type is told apart by its routed event name, so only an up sets
                // TouchUpFrameID.
                if (e.RoutedEvent.Name == TouchEvent.TouchUpEvent.Name)
                {
                    blob.TouchUpFrameID = e.FrameID;
                }
                return true;
            }
            return false;
        }
        #region addGesture etc

        internal void AddGesture(BaseGesture gesture, Delegate handler)
        {
            // The gesture and handler are added before anything can throw, so they stay in the
            // lists if AddHandler fails.
            GestureList.Add(gesture);
            HandlerList.Add(handler);
            gesture.Init(this);
            if (gesture.GestureEvent != null)
            {
                try
                {
                    Obj.AddHandler(gesture.GestureEvent, handler); //trigger the event
                }
                catch (Exception ex)
                {
                    // Any failure from AddHandler reaches the caller as an ArgumentException that
                    // carries the original exception's text.
                    throw new ArgumentException(ex.ToString());
                }
            }
        }
        internal void RemAllGesture()
        {
            // Going backward lets RemoveAt run without shifting the entries not yet visited.
            for (int i = GestureList.Count - 1; i >= 0; i--)
            {
                BaseGesture gesture = GestureList[i];
                if (gesture.GestureEvent != null)
                {
                    Delegate handler = HandlerList[i];
                    Obj.RemoveHandler(gesture.GestureEvent, handler);
                }

                gesture.Dispose();
                GestureList.RemoveAt(i);
                HandlerList.RemoveAt(i);

            }
        }
        internal void RemGesture(BaseGesture gesture)
        {
            if (GestureList.Contains(gesture))
            {
                // The gesture's position is also the position of its handler in HandlerList; a
                // gesture that isn't listed is ignored.
                int index = GestureList.IndexOf(gesture);

                if (gesture.GestureEvent != null)
                {
                    Obj.RemoveHandler(gesture.GestureEvent, HandlerList[index]);
                }

                gesture.Dispose();
                HandlerList.RemoveAt(index);
                GestureList.RemoveAt(index);
            }
        }

        #endregion

    }


}
