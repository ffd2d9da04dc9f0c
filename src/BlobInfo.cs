/*
 * Holds the per-touch state that the multitouch layer tracks: position history, contact size,
 * frame stamps, the element that was pressed and the element last under the touch. BlobInfo
 * carries the fields and the position comparison. Blob adds shared static tables indexed by touch
 * id (active ids, live blobs, and the blob from each id's latest release), plus the click and
 * double-click tests run at touch up. TouchEntry creates a Blob on a touch's first down or move
 * and calls UpdateMovePosition on later reports. On release it calls ProcessTouchUp before moving
 * the blob into lastTouchBlobs, where the next tap's double-click test finds it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace RALNOLIO.Multitouch
{
    public class BlobInfo
    {
        /// <summary>
        /// Touch id; for blobs created by TouchEntry it is also the slot index in Blob's 33-element
        /// arrays.
        /// </summary>
        public int ID { get; internal set; }
        /// <summary>
        /// 最近而非历史帧。
        /// 在最近帧内，该标志位无意义。
        /// 历史帧内，该标志位表示该帧是否有该触点。
        /// </summary>
        public long FrameID { get; internal set; }
        /// <summary>
        /// Reset to 0 by the first constructor and by every UpdateMovePosition.
        /// </summary>
        internal int pauseFrame;
        /// <summary>
        /// Recomputed by TouchEntry's socket timer every TimeSpanMove_FrameSpan frames: true when X
        /// or Y has drifted at least TimeSpanMove_DistThreshold from the TimeSpanPause point.
        /// </summary>
        internal bool IsTimeSpanMoving { get; set; }
        /// <summary>
        /// 触摸开始的帧数。
        /// </summary>
        internal long TouchDownFrameID { get; set; }
        /// <summary>
        /// 触摸终止的帧数。
        /// </summary>
        internal long TouchUpFrameID { get; set; }
        /// <summary>
        /// Set by UpdateMovePosition, and cleared by TouchEntry's frame tick once a frame passes
        /// with no move (FrameID older than the current frame).
        /// </summary>
        public bool IsMoving { get; internal set; }

        /// <summary>
        /// 初始X坐标距离Touch Client边框的坐标。
        /// </summary>
        public double DownX { get; internal set; }
        /// <summary>
        /// 初始Y坐标距离Touch Client边框的坐标。
        /// </summary>
        public double DownY { get; internal set; }
        /// <summary>
        /// Reference point for IsTimeSpanMoving; the socket timer copies the current X/Y here after
        /// each check, so each check measures only the drift since the previous one.
        /// </summary>
        public double TimeSpanPauseX { get; set; }
        public double TimeSpanPauseY { get; set; }
        /// <summary>
        /// 当前X坐标距离Touch Client边框的坐标。
        /// </summary>
        public double X { get; internal set; }
        /// <summary>
        /// 当前Y坐标距离Touch Client边框的坐标。
        /// </summary>
        public double Y { get; internal set; }
        /// <summary>
        /// 上一个X坐标距离Touch Client边框的坐标。
        /// </summary>
        public double LastX { get; internal set; }
        /// <summary>
        /// 上一个Y坐标距离Touch Client边框的坐标。
        /// </summary>
        public double LastY { get; internal set; }

        /// <summary>
        /// Contact size; MultiMoveGesture uses half of each dimension to extend the touch's
        /// bounding box.
        /// </summary>
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public Point Center
        {
            get
            {
                return new Point(X, Y);
            }
        }

        /// <summary>
        /// Element found under the touch at touch down; TouchEntry sends every later down/move/up
        /// event and the click events to it, even after the finger leaves it.
        /// </summary>
        public IInputElement DownObj { get; internal set; }
        /// <summary>
        /// Element the touch was last over, compared with each new hit test to decide when to send
        /// TouchLeave and TouchEnter.
        /// </summary>
        internal IInputElement LastObj { get; set; }

        /// <summary>
        /// Starts every position field (current, last, down and time-span pause) at the down point,
        /// so no movement shows until a move arrives; TouchUpFrameID stays -1 until ProcessTouchUp
        /// sets it.
        /// </summary>
        internal BlobInfo(int touchId, int xx, int yy,
            int ww, int hh, long frameId)
        {
            ID = touchId;
            FrameID = frameId;
            TouchDownFrameID = frameId;
            TouchUpFrameID = -1;
            Width = ww;
            Height = hh;
            X = xx;
            Y = yy;
            LastX = xx;
            LastY = yy;
            DownX = xx;
            DownY = yy;
            IsMoving = false;
            IsTimeSpanMoving = false;
            TimeSpanPauseX = xx;
            TimeSpanPauseY = yy;
            pauseFrame = 0;
        }
        /// <summary>
        /// Builds a snapshot from an event; the down point is taken from the event only when it is
        /// a TouchDown (routed events compared by name), otherwise DownX/DownY are 0.
        /// </summary>
        internal BlobInfo(TouchEventArgs e)
        {
            ID = e.TouchID;
            X = e.X;
            Y = e.Y;
            if (e.RoutedEvent.Name == TouchEvent.TouchDownEvent.Name)
            {
                DownX = e.X;
                DownY = e.Y;
            }
            else
            {
                DownX = 0;
                DownY = 0;
            }
            LastX = e.X;
            LastY = e.Y;
            Width = e.Width;
            Height = e.Height;
            FrameID = e.FrameID;
            TouchDownFrameID = e.FrameID;
            DownObj = e.DownObj;
            IsMoving = false;
            IsTimeSpanMoving = false;
        }

        ~BlobInfo()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Copies through the first constructor, so X and Y are truncated to int (12.7 becomes 12)
        /// and the TimeSpanPause point is reset to them; fields not listed, such as TouchUpFrameID
        /// and pauseFrame, keep the constructor's -1 and 0.
        /// </summary>
        internal BlobInfo Clone()
        {
            return new BlobInfo(ID, (int)X, (int)Y, Width, Height, FrameID)
            {
                DownObj = this.DownObj,
                DownX = this.DownX,
                DownY = this.DownY,
                LastX = this.LastX,
                LastY = this.LastY,
                TouchDownFrameID = this.TouchDownFrameID,
                IsMoving = this.IsMoving,
                IsTimeSpanMoving = this.IsTimeSpanMoving,
            };
        }
        /// <summary>
        /// 初始触摸信息距离当前信息是否超过threshold。
        /// <param name="threshold">阈值。</param>
        /// </summary>
        internal bool HasMovedFromStart(double threshold)
        {
            // Moved means either axis differs by at least threshold: with threshold 5, down
            // (10,10) and now (15,10) gives 5 < 5 false in HasNotMoved, so this returns true.
            return !Blob.HasNotMoved(X, Y, DownX, DownY, threshold);
        }

        public override string ToString()
        {
            return string.Format("BlobInfo: FrameID:{0}  ID:{1}  X:{2}  Y:{3}  " +
                "LastX:{4}  LastY:{5}  DownX:{6}  DownY:{7}  Width:{8}  Height:{9}  IsMoving:{10}",
                FrameID, ID, X, Y, LastX, LastY, DownX, DownY, Width, Height, IsMoving);
        }
    }



    /// <summary>
    /// 触摸点信息。
    /// </summary>
    internal class Blob : BlobInfo
    {
        /// <summary>
        /// Shared by all windows. Id is also the array slot: 0 to 31 for the touch server's touches
        /// and 32 for the mouse's, so the limit of 33 ids is fixed here.
        /// </summary>
        internal static Collection<int> touchIDs;

        /// <summary>
        /// Indexed by touch id: currTouchBlobs holds the live blob of each pressed touch and null
        /// otherwise, and lastTouchBlobs holds the blob of that id's most recent release, kept for
        /// the double-click test.
        /// </summary>
        internal static Blob[] currTouchBlobs;
        internal static Blob[] lastTouchBlobs;

        static Blob()
        {
            touchIDs = new Collection<int>();
            currTouchBlobs = new Blob[33];
            lastTouchBlobs = new Blob[33];
            for (int i = 0; i < currTouchBlobs.Length; i++)
            {
                currTouchBlobs[i] = null;
                lastTouchBlobs[i] = null;
            }
        }

        private bool _isClicked;
        /// <summary>
        /// Result of TestClicked for this release; a later tap reads it from lastTouchBlobs to
        /// decide whether the pair is a double click.
        /// </summary>
        internal bool IsClicked
        {
            get
            {
                return _isClicked;
            }
            set
            {
                _isClicked = value;
            }
        }
        private bool _isDoubleClicked;
        internal bool IsDoubleClicked
        {
            get
            {
                return _isDoubleClicked;
            }
            set
            {
                _isDoubleClicked = value;
            }
        }

        #region constructor/destructor

        public Blob(int touchId, int xx, int yy,
            int ww, int hh, long frameId)
            : base(touchId, xx, yy, ww, hh, frameId)
        {
        }

        ~Blob()
        {
        }

        #endregion


        /// <summary>
        /// Process touch up-event. If it is a clicked(touchdown and up), 
        /// we update our estimation for a double-clicked, return the 
        /// event for clicked... 
        /// If not, we just set the event to null.
        /// </summary>
        internal RoutedEvent ProcessTouchUp()
        {
            RoutedEvent evt = null;
            // The up frame is stamped from the global frame counter before the click test, which
            // measures press length as TouchUpFrameID - TouchDownFrameID.
            TouchUpFrameID = TouchEntry.currFrameID;
            TestClicked();
            // Double click is tried only after a single click passes and the option is on;
            // TouchEntry creates a new Blob on every touch down, so IsDoubleClicked is still false
            // here when the test is skipped.
            if (IsClicked == true && TouchOptions.IsDoubleClickEnabled == true)
            {
                TestDoubleClicked();
            }

            // A double click takes precedence, so a release yields one event, never both.
            if (IsDoubleClicked == true)
            {
                evt = TouchEvent.TouchDoubleClickEvent;
            }
            else if (IsClicked == true)
            {
                evt = TouchEvent.TouchClickEvent;
            }
            return evt;
        }

        #region clicked/double-clicked test
        private void TestClicked()
        {
            IsClicked = false;
            if (HasNotMoved(X, Y, DownX, DownY, TouchOptions.ClickDistThreshold) == true)
            {
                // Example with ClickFrameThreshold 10: down at frame 100 and up at frame 108 gives
                // 8 < 10, a click; up at frame 110 is not.
                IsClicked = TouchUpFrameID - TouchDownFrameID < TouchOptions.ClickFrameThreshold;
            }
        }
        private void TestDoubleClicked()
        {
            IsDoubleClicked = false;
            // Scans the previous release of every active id, including this touch's own id:
            // TouchEntry calls this before removing the id from touchIDs and before overwriting
            // lastTouchBlobs[id], so that slot still holds the earlier tap.
            for (int i = 0; i < Blob.touchIDs.Count; i++)
            {
                var id = Blob.touchIDs[i];
                Blob lastBlob = Blob.lastTouchBlobs[id];
                // A release that already completed a double click is skipped, so a third quick tap
                // pairs with neither and raises no second double click.
                if (lastBlob != null && !lastBlob.IsDoubleClicked)
                {
                    // Compares touch-down frames, not up frames: a first tap down at 100 and a
                    // second at 112 with threshold 15 gives 12 < 15; the two down points must also
                    // lie within ClickDistThreshold on each axis.
                    IsDoubleClicked = lastBlob.IsClicked &&
                        TouchDownFrameID - lastBlob.TouchDownFrameID < TouchOptions.ClickFrameThreshold &&
              HasNotMoved(lastBlob.DownX, lastBlob.DownY, DownX, DownY, TouchOptions.ClickDistThreshold);
                    if (IsDoubleClicked == true)
                    {
                        // The first matching previous tap wins and the remaining ids are not
                        // examined.
                        return;
                    }
                }
            }
        }
        #endregion

        #region move status handlers

        public void UpdateMovePosition(int xx, int yy, int ww, int hh)
        {
            // The old position shifts into LastX/LastY first, so consumers can compute this move's
            // step; FrameID is stamped with the current frame so the frame tick keeps IsMoving
            // true for this frame.
            LastX = X;
            LastY = Y;
            X = xx;
            Y = yy;
            Width = ww;
            Height = hh;
            FrameID = TouchEntry.currFrameID;
            IsMoving = true;
            pauseFrame = 0;
        }

        /// <summary>
        /// 比较两点是否超过阈值。
        /// </summary>
        /// <param name="x1">点1x坐标。</param>
        /// <param name="y1">点1y坐标。</param>
        /// <param name="x2">点2x坐标。</param>
        /// <param name="y2">点2y坐标。</param>
        /// <param name="threshold">比较阈值。</param>
        /// <returns></returns>
        public static bool HasNotMoved(double x1, double y1, double x2, double y2, double threshold)
        {
            // Strict per-axis test, so the allowed region is a square, not a circle: with
            // threshold 5, (0,0) and (4,4) have not moved, while (0,0) and (5,0) have.
            return Math.Abs(x1 - x2) < threshold && Math.Abs(y1 - y2) < threshold;
        }

        #endregion
    }

}
