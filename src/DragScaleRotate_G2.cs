/*
 * Drags, pinch-scales and two-finger rotates a UIElement placed on a Canvas by replacing the
 * element's RenderTransform with a MatrixTransform. On touch down the code looks up the element,
 * its Canvas parent and its Window. OnFrame, called with each frame ID, picks a drag for one touch
 * or ScaleRotateOnFrame for two. Each gesture starts by taking a snapshot of the current matrix
 * and the scale limits in InitMatrix; later frames apply the total motion to that snapshot rather
 * than to the previous frame. Frame IDs recorded for each action decide when a gesture restarts,
 * and they hold back movement right after a second finger lands or after a two-finger gesture.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using System.Windows.Ink;
using System.Runtime.CompilerServices;



namespace RALNOLIO.Multitouch
{
    public class DragScaleRotate_G2 : BaseGesture
    {
        /// <summary>
        /// Converts radians to degrees for Matrix.Rotate, which takes degrees.
        /// </summary>
        internal const double RADIAN2DEGREEFACTOR = TouchUtil.RADIAN2DEGREEFACTOR;

        protected Canvas CanvasParent { get; private set; }

        protected UIElement UIElement
        {
            get { return UIObj; }
        }

        Window _windowParent;
        UIElement UIObj;

        public bool CanDrag
        {
            get { return _isDragable; }
            set { _isDragable = value; }
        }

        public bool CanScale
        {
            get { return _isScaleable; }
            set { _isScaleable = value; }
        }

        public bool CanRotate
        {
            get { return _isRotatable; }
            set { _isRotatable = value; }
        }

        private bool _isDragable = true;
        private bool _isRotatable = true;
        private bool _isScaleable = true;
        /// <summary>
        /// Pixel limits on the element's scaled width and height; InitMatrix turns them into ratio
        /// limits for the current gesture.
        /// </summary>
        private double _scaleMinSize = 240f;
        private double _scaleMaxSize = 4096f;
        /// <summary>
        /// These ratio limits start at 1 and are recomputed by InitMatrix at the start of every
        /// gesture.
        /// </summary>
        private double _scaleMinRatio = 1;
        private double _scaleMaxRatio = 1;

        /// <summary>
        /// Two touches at or under this distance apart, in screen units, are ignored by
        /// OnScaleRotate.
        /// </summary>
        internal static double TouchMinGap = 60;

        public DragScaleRotate_G2()
            : this(true, true, true)
        {

        }

        public DragScaleRotate_G2(bool isDragable, bool isScaleable, bool isRotatable)
        {
            CanDrag = isDragable;
            CanScale = isScaleable;
            CanRotate = isRotatable;
            isScaleinG2Screen = true;
        }

        Matrix startMatrix;
        double _startMatrixAngle;
        double currRotateAngle;

        /// <summary>
        /// Smallest rotation change, in radians, that counts as movement while the scale stays at
        /// 1.
        /// </summary>
        internal static double rotateIntervalAngle = 0.03490658503988659;

        /// <summary>
        /// NaN until InitMatrix first sets them.
        /// </summary>
        double startOffsetX = double.NaN;
        double startOffsetY = double.NaN;

        /// <summary>
        /// _rotateCenter is the touch midpoint in screen coordinates; _localCenter is the same
        /// point at gesture start, in element coordinates.
        /// </summary>
        Point _localCenter;
        Point _rotateCenter;
        Point _startPt0;

        double _startScaleDist;
        double _startScaleRatio;
        double _startAngle;

        /// <summary>
        /// Set by each move event; OnFrame does its work only when this flag is set.
        /// </summary>
        protected bool isMovingCurrFrame;

        /// <summary>
        /// 在G2的直接在Scale中进行Icon的支持。
        /// </summary>
        internal bool isScaleinG2Screen;

        /// <summary>
        /// 避免第二只手落手的瞬间触发Zoom或rotate
        /// </summary>
        protected Int64 lastSecondDownFrame = INVALIDFRAME;

        /// <summary>
        /// 避免Zoom、Rotate瞬间跳跃
        /// </summary>
        protected Int64 lastDragFrame = INVALIDFRAME;
        protected Int64 lastZoomFrame = INVALIDFRAME;
        protected Int64 lastRotateFrame = INVALIDFRAME;
        protected Int64 lastZoomRotateFrame = INVALIDFRAME;

        public override void TouchDownHandler(TouchEventArgs e)
        {
            // On the first touch the element and its hosts are looked up; the second touch only
            // stamps its frame, so OnFrame can wait before scaling or rotating.
            switch (Manager.TouchIDs.Count)
            {
                case 1: InitParentAndWindow(); break;
                case 2:
                    lastSecondDownFrame = e.FrameID;
                    break;
            }

            if (UIObj != null)
            {
                // Transforms are composed around the element's top-left corner, which is the
                // origin the matrix math in OnScaleRotate relies on.
                UIObj.RenderTransformOrigin = new Point(0, 0);
            }
        }

        public override void TouchMoveHandler(TouchEventArgs e)
        {
            isMovingCurrFrame = true;
            base.TouchMoveHandler(e);
        }

        private void InitParentAndWindow()
        {
            if (UIObj == null)
            {
                UIObj = Obj as UIElement;
            }

            if (UIObj == null) return;

            if (CanvasParent == null)
            {
                FrameworkElement fe = this.Obj as FrameworkElement;
                if (fe != null)
                {
                    CanvasParent = fe.Parent as Canvas;
                }
            }

            // Searches the open windows for the one that contains the element; the first match
            // wins.
            if (_windowParent == null)
            {
                int count = Application.Current.Windows.Count;
                for (int i = 0; i < count; i++)
                {
                    Window window = Application.Current.Windows[i];
                    if (TouchUtil.IsAncestor(window, UIObj))
                    {
                        _windowParent = window;
                        break;
                    }
                }
            }

            if (_windowParent == null)
            {
                // last resort
                _windowParent = TouchEntry.currTouchInputWindow;
            }
        }


        protected internal override void OnFrame(Int64 frameID)
        {
            if (isMovingCurrFrame)
            {
                if (this.CanvasParent == null) return;
                if (this.UIObj == null) return;

                if (this.Manager.TouchIDs.Count == 0) return;

                BlobInfo bi0, bi1;

                switch (this.Manager.TouchIDs.Count)
                {
                    case 1:
                        if (!this.CanDrag) return;
                        // A single touch does not drag until at least 5 frames after the last
                        // two-finger frame, so lifting one finger of a pinch does not make the
                        // element jump. For example, with the last two-finger frame at 100, frame
                        // 104 is skipped and frame 105 drags.
                        if (IsTooClose(frameID, this.lastZoomRotateFrame, 4L)) return;
                        bi0 = this.Manager.GetBlobInfo(this.Manager.TouchIDs[0]);
                        // Touch centers are screen points and are converted into canvas
                        // coordinates.
                        Point ptMiddle = this.CanvasParent.PointFromScreen(bi0.Center);

                        // Example: after a drag at frame 10, frame 11 continues it, while frame 12
                        // or later starts again from the current matrix.
                        if (lastDragFrame < frameID - 1) // 注意之前没有拖屏过或者隔了超过1个frame之后第一次拖屏
                        {
                            OnDragMoveBegin(ptMiddle);
                        }
                        else
                        {
                            OnDragMove(ptMiddle);
                        }
                        lastDragFrame = frameID;
                        break;
                    case 2:
                        bi0 = this.Manager.GetBlobInfo(this.Manager.TouchIDs[0]);
                        bi1 = this.Manager.GetBlobInfo(this.Manager.TouchIDs[1]);

                        // Nothing happens unless at least one of the two touches moved.
                        if (!bi0.IsMoving && !bi1.IsMoving) return;

                        //在第二个手指落手的瞬间，lastSecondDownFrame和frameID是一样的，一定会小于2（frameThreshold），这时应该啥都不干，不要去drag和scale
                        if (IsTooClose(frameID, this.lastSecondDownFrame, 2L)) return;

                        ScaleRotateOnFrame(bi0, bi1, frameID);

                        // Recorded so that a following single-touch drag is held back.
                        lastZoomRotateFrame = frameID;
                        break;

                }

            }
            isMovingCurrFrame = false;
        }


        internal virtual void ScaleRotateOnFrame(BlobInfo bi0, BlobInfo bi1, Int64 frameID)
        {
            Point pt0 = bi0.Center;
            Point pt1 = bi1.Center;

            // Two moving touches are treated as a pinch; one moving touch is treated as a rotation
            // around it.
            if (bi0.IsMoving && bi1.IsMoving)
            {
                if (!this.CanScale) return;
                bool isCanRotate = CanRotate;
                // The constructor sets isScaleinG2Screen, so a pinch turns rotation off while it
                // runs and restores the caller's setting afterwards, leaving a pure scale.
                if (isScaleinG2Screen)
                {
                    CanRotate = false;
                }
                // Pinch and rotate keep separate last frames, so switching from one to the other
                // starts from a fresh snapshot.
                if (this.lastZoomFrame < frameID - 1)
                {
                    this.OnScaleRotateBegin(pt0, pt1);
                }
                else
                {
                    this.OnScaleRotate(pt0, pt1);
                }

                if (isScaleinG2Screen)
                {
                    CanRotate = isCanRotate;
                }

                lastZoomFrame = frameID;
            }
            else
            {
                if (!this.CanRotate) return;
                if (this.lastRotateFrame < frameID - 1)
                {
                    this.OnScaleRotateBegin(pt0, pt1);
                }
                else
                {
                    this.OnScaleRotate(pt0, pt1);
                }

                lastRotateFrame = frameID;
            }
        }

        bool IsTooClose(Int64 curFrame, Int64 actionFrame, Int64 frameThreshold)
        {
            // Example: with threshold 2 and the action at frame 50, frames 50, 51 and 52 count as
            // too close.
            if ((curFrame - actionFrame) <= frameThreshold)
                return true;
            else
                return false;
        }

        void InitMatrix(UIElement obj)
        {
            // Snapshot of the current transform that every later frame of this gesture starts
            // from.
            startMatrix = obj.RenderTransform.Value;

            _startMatrixAngle = TouchUtil.CalMatrixAngle(ref startMatrix);
            _startScaleRatio = TouchUtil.CalMatrixScaleX(ref startMatrix, _startMatrixAngle);

            // Current on-screen size; for example, a 200 by 100 element at scale 1 gives w = 200
            // and h = 100.
            double w = obj.RenderSize.Width * _startScaleRatio;
            double h = obj.RenderSize.Height * _startScaleRatio;

            

            // Continuing the example: ceilWidthRatio = 4096/200 = 20.48 and floorWidthRatio =
            // 240/200 = 1.2, while the height ratios are 40.96 and 2.4.
            double ceilWidthRatio = _scaleMaxSize / w;
            double floorWidthRatio = _scaleMinSize / w;

            double ceilHeightRatio = _scaleMaxSize / h;
            double floorHeightRatio = _scaleMinSize / h;

            // A zero width or height makes the ratio infinite; fixed bounds of 0.25 and 4 are used
            // instead.
            if (double.IsInfinity(floorHeightRatio))
                floorHeightRatio = 0.25;

            if (double.IsInfinity(ceilHeightRatio))
                ceilHeightRatio = 4;

            if (double.IsInfinity(floorWidthRatio))
                floorWidthRatio = 0.25;

            if (double.IsInfinity(ceilWidthRatio))
                ceilWidthRatio = 4;

            // The larger floor and the smaller ceiling win, so both sides stay within the pixel
            // limits; in the example the minimum is 2.4 and the maximum is 20.48.
            _scaleMinRatio = floorWidthRatio > floorHeightRatio ? floorWidthRatio : floorHeightRatio;
            _scaleMaxRatio = ceilWidthRatio > ceilHeightRatio ? ceilHeightRatio : ceilWidthRatio;

            // The screen position of the element's origin, minus the matrix translation, gives
            // where the untransformed origin sits; OnScaleRotate subtracts this amount again when
            // it translates.
            Point pt = UIObj.PointToScreen(new Point(0, 0));
            startOffsetX = pt.X - UIObj.RenderTransform.Value.OffsetX;
            startOffsetY = pt.Y - UIObj.RenderTransform.Value.OffsetY;
        }

        protected void OnDragMoveBegin(Point pt)
        {
            _startPt0 = pt;
            InitMatrix(UIObj);
        }

        protected void OnDragMove(Point pt)
        {
            if (_isDragable)
            {
                // The total offset since OnDragMoveBegin is applied to the snapshot, so no error
                // builds up across frames.
                Matrix mat = startMatrix;
                mat.Translate(pt.X - _startPt0.X, pt.Y - _startPt0.Y);
                UIObj.RenderTransform = new MatrixTransform(mat);
            }

        }

        /// <summary>
        /// Records the start distance and angle between the touches, and their midpoint as a touch
        /// point and in element coordinates.
        /// </summary>
        internal void OnScaleRotateBegin(Point pt0, Point pt1)
        {
            _startScaleDist = Point.Subtract(pt0, pt1).Length;

            _rotateCenter = new Point((pt0.X + pt1.X) / 2, (pt0.Y + pt1.Y) / 2);
            _localCenter = UIObj.PointFromScreen(_rotateCenter);

            // Angle of the line from the first touch to the second, in radians.
            _startAngle = Math.Atan2(pt1.Y - pt0.Y, pt1.X - pt0.X);

            InitMatrix(UIObj);
            // Tracks the absolute angle last applied, which OnScaleRotate compares against to skip
            // small changes.
            currRotateAngle = _startMatrixAngle;
        }

        internal void OnScaleRotate(Point pt0, Point pt1)
        {
            UIElement element = (UIElement)this.Obj;
            // The window position is removed before rotating and scaling and added back at the
            // end.
            Point pt = new Point(_windowParent.Left, _windowParent.Top);
            Matrix mat = startMatrix;

            double originScaleDist = this._startScaleDist;
            double ds = Point.Subtract(pt0, pt1).Length;

            // Touches this close together leave the element unchanged for this frame.
            if (ds <= TouchMinGap)
                return;

            double s = 1;
            double newAngle = 0;

            // Example: a start distance of 200 and a current distance of 300 give s = 1.5, which
            // is then clamped to the InitMatrix limits.
            s = ds / originScaleDist;

            if (s > _scaleMaxRatio) s = _scaleMaxRatio;
            if (s < _scaleMinRatio) s = _scaleMinRatio;

            double a = Math.Atan2(pt1.Y - pt0.Y, pt1.X - pt0.X);


            // Rotation is measured from the gesture start, not from the previous frame.
            newAngle = a - _startAngle;

            // Skips near-identical frames, so small jitter does not redraw. The angle is made
            // absolute, like currRotateAngle.
            if (Math.Abs(_startMatrixAngle + newAngle - currRotateAngle) < rotateIntervalAngle && (TouchUtil.AreClose(s, 1)))
            {
                return;
            }

            _rotateCenter = new Point((pt0.X + pt1.X) / 2, (pt0.Y + pt1.Y) / 2);

            // The window offset and the element's own translation are removed, so rotation and
            // scale act about the origin.
            mat.Translate(-pt.X, -pt.Y);
            mat.Translate(-startMatrix.OffsetX, -startMatrix.OffsetY);

            if (CanRotate)
            {
                mat.Rotate(newAngle * RADIAN2DEGREEFACTOR);
            }
            if (CanScale)
            {
                mat.Scale(s, s);
            }

            // Picks the translation that moves the element point first under the midpoint
            // (_localCenter) to the current midpoint after rotation and scale, so the content
            // follows the fingers.
            double newOffsetX = _rotateCenter.X - _localCenter.X * mat.M11 - _localCenter.Y * (mat.M21);
            double newOffsetY = _rotateCenter.Y - _localCenter.X * mat.M12 - _localCenter.Y * (mat.M22);

            // startOffsetX/Y is part of the screen position but not of the matrix, so it is taken
            // out of the translation.
            mat.Translate(newOffsetX - startOffsetX, newOffsetY - startOffsetY);

            mat.Translate(pt.X, pt.Y);
            currRotateAngle = _startMatrixAngle + newAngle;
            element.RenderTransform = new MatrixTransform(mat);
        }

    }
}
