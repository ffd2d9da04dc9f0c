/*
 * Turns touch frames into transforms on a WPF element. One finger drags it, or, when it lands
 * outside the element's middle, drags and spins it around its center. Two fingers scale and rotate
 * it about their midpoint. After release, the last center velocity keeps moving it with damping.
 * Touch handlers record down frames and a per-frame moving flag, and OnFrame reads the manager's
 * blob positions to choose the action. Each gesture starts with a Begin call that snapshots the
 * RenderTransform through InitMatrix; later calls rebuild the matrix from that snapshot instead of
 * accumulating changes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// Support drag inertia, support manipulation or two-finger-touch-to-scale-rotate, support inertia, support bound.
    /// </summary>
    public class DragScaleRotate : BaseGesture
    {
        /// <summary>
        /// Compared with the current distance, not the starting one, so a pinch that closes to 60
        /// px or less freezes the element until the fingers spread apart again.
        /// </summary>
        internal static double TouchMinGap = 60; //两个touchID的最小像素距离，如果此时两指缩放或旋转，则无响应 .
        /// <summary>
        /// Value is in radians, because it is compared with Atan2 differences. Smaller rotations
        /// are skipped only when the scale ratio is also close to 1.
        /// </summary>
        internal static double rotateIntervalAngle = 0.03490658503988659; // 2 degrees
        /// <summary>
        /// Matrix.Rotate and Vector.AngleBetween work in degrees, while Atan2 returns radians.
        /// </summary>
        internal const double RADIAN2DEGREEFACTOR = 180 / Math.PI;
        /// <summary>
        /// Although it is built from 0.1 radian, the stored value is in degrees (about 5.73), since
        /// it is compared with Vector.AngleBetween results. It caps how far one frame of
        /// single-finger dragging can turn the element.
        /// </summary>
        private const double maxDragRotateStepAngle = 0.1 * RADIAN2DEGREEFACTOR; // 0.1 radian, about 5.7 degrees

        /// <summary>
        /// cache the parent of the control
        /// </summary>
        private Canvas _canvasParent = null;

        /// <summary>
        /// cache the parent of the control
        /// </summary>
        private Window _windowParent = null;

        /// <summary>
        /// Set from Obj on the first touch-down; while it is null, OnFrame does nothing.
        /// </summary>
        private UIElement _uiElement = null;

        /// <summary>
        /// for stable center calculation
        /// </summary>
        private long lastTouchCount = 0;

        /// <summary>
        /// speed of mouse movement,for inertia
        /// </summary>
        private Vector speedVector = new Vector(0, 0);
        /// <summary>
        /// Mean touch position from the previous moving frame; the difference between center and
        /// this value is the per-frame velocity used for inertia.
        /// </summary>
        private Point lastCenter = new Point(0, 0);
        private Point center = new Point(0, 0);
        /// <summary>
        /// current frameID of the last first finger down. for some anti-snake calculation
        /// </summary>
        private long lastFirstDownFrame = INVALIDFRAME;

        /// <summary>
        /// Set by TouchMoveHandler and cleared when OnFrame finishes handling a move; frames that
        /// have touches but no move zero the velocity.
        /// </summary>
        protected bool isMovingCurrFrame;

        //defaut
        private bool _isDragable = true;
        private bool _isRotatable = true;
        private bool _isScaleable = true;

        /// <summary>
        /// Smallest width or height in pixels a scaled element may reach; InitMatrix turns it into
        /// _scaleMinRatio. Every constructor shown replaces it with the value it is given.
        /// </summary>
        private double _scaleMinSize = 240;

        /// <summary>
        /// 最大就是放大一倍，如果再大，双指FingerTouch看起来很不自然
        /// 在4096px左右
        /// </summary>
        private double _scaleMaxSize = 4096;

        /// <summary>
        /// 缩放最小比例
        /// </summary>
        private double _scaleMinRatio = 1;

        /// <summary>
        /// 缩放最大比例
        /// </summary>
        private double _scaleMaxRatio = 1;

        /// <summary>
        /// frame of the last second finger down
        /// </summary>
        protected long lastSecondDownFrame = INVALIDFRAME; 

        /// <summary>
        /// for drag check frame gap 
        /// </summary>
        protected long lastDragFrame = INVALIDFRAME;

        /// <summary>
        /// for drag check frame gap 
        /// </summary>
        protected long lastZoomFrame = INVALIDFRAME;

        /// <summary>
        /// for drag check frame gap 
        /// </summary>
        protected long lastRotateFrame = INVALIDFRAME; 

        /// <summary>
        /// for drag check frame gap
        /// </summary>
        protected long lastZoomRotateFrame = INVALIDFRAME;

        /// <summary>
        /// Null unless the element's parent is a Canvas; when null, OnFrame skips all drag, scale
        /// and rotate handling, though inertia still runs.
        /// </summary>
        protected Canvas CanvasParent
        {
            get 
            { 
                return _canvasParent; 
            }
        }

        protected UIElement UIElement
        {
            get
            {
                return _uiElement;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DragScaleRotate()
            : this(true, true, true, true, null, 120, 4096)
        {
           
        }

        /// <summary>
        /// Constructor for specify bound box
        /// </summary>
        public DragScaleRotate(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, Rect? bound)
            : this(isDragable, isRotatable, isScaleable, isInertialEnable, bound, 120, 4096)
        {
            
        }

        /// <summary>
        /// Constructor for specify bound box and maxscale,minscaleintervale
        /// </summary>
        public DragScaleRotate(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, Rect? bound, double scaleMinSize, double scaleMaxSize)
        {
            // The default constructor passes a null bound, so its inertia is unbounded, and sizes
            // of 120 and 4096 pixels.
            CanDrag = isDragable;
            CanRotate = isRotatable;
            CanScale = isScaleable;
            
            IsInertiaEnabled = isInertialEnable;
            // Only the inertia step in OnFrame reads this; it is tested against the element's
            // on-screen center.
            BoundRect = bound;

            _scaleMinSize = scaleMinSize;
            _scaleMaxSize = scaleMaxSize;
            // Each inertia frame multiplies the velocity by this, for example 10, then 8.5, then
            // 7.225 px per frame, until it is close to zero.
            TranslateDamping = 0.85;
        }

        /// <summary>
        /// 是否允许拖动
        /// </summary>
        public bool CanDrag 
        {
            get {return _isDragable;}
            set {_isDragable = value;}
        }

        /// <summary>
        /// 是否允许缩放
        /// </summary>
        public bool CanScale
        { 
            get {return _isScaleable;}
            set {_isScaleable = value;}
        }

        /// <summary>
        /// 是否允许旋转
        /// </summary>
        public bool CanRotate 
        {
            get {return _isRotatable;}
            set {_isRotatable = value;}
        }

        /// <summary>
        /// 拖动是否有惯性
        /// </summary>
        public bool IsInertiaEnabled 
        {
            get;
            set;
        }

        /// <summary>
        /// 指定拖动时有约束的边框
        /// </summary>
        public Rect? BoundRect
        {
            get;
            set;
        }

        /// <summary>
        /// 拖动惯性的阻尼因子
        /// </summary>
        public double TranslateDamping 
        {
            get;
            set; 
        }

        /// <summary>
        /// override. for touchmove init flag of handling for this frame
        /// </summary>
        public override void TouchMoveHandler(TouchEventArgs e)
        {
            // OnFrame consumes this flag; several move events in one frame still produce a single
            // update.
            isMovingCurrFrame = true;
            //we dont check single finger move here. please do this in OnFrame
            base.TouchMoveHandler(e);
        }

        /// <summary>
        /// cache the parent of the Obj control the first time, for we need it to do reparent
        /// </summary>
        private void InitParentAndWindow() 
        {
            // Obj is cast once and kept; later calls reuse the cached values.
            if (_uiElement == null)
            {
                _uiElement = Obj as UIElement; //Obj and _uiElement should be the same
            }

            if (_uiElement == null)
            {
                return;
            }

            if (_canvasParent == null)
            {
                // The canvas is cached only when Obj is a FrameworkElement whose direct parent is
                // a Canvas.
                var frameworkElement = Obj as FrameworkElement;
                if (frameworkElement != null)
                {
                    _canvasParent = frameworkElement.Parent as Canvas;
                }
            }

            if (_windowParent == null)
            {
                // The first application window that contains the element is taken; its Left and
                // Top become the offset in OnScaleRotate.
                for (int winIndex = 0; winIndex < Application.Current.Windows.Count; winIndex++)
                {
                    var win = Application.Current.Windows[winIndex];

                    if (TouchUtil.IsAncestor(win, _uiElement) == true)
                    {
                        _windowParent = win;
                        break;
                    }
                }
            }

            if(_windowParent == null)
            {
                // Used when no open window contains the element.
                _windowParent = TouchEntry.currTouchInputWindow;
            }
        }

        /// <summary>
        /// override. for touchdown to init some flags
        /// </summary>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            // A count of 1 is handled as the first finger and 2 as the second; later fingers
            // record nothing here.
            switch (Manager.TouchIDs.Count)
            {
                case 1:
                    InitParentAndWindow();
                    break;
                case 2:
                    lastSecondDownFrame = e.FrameID;
                    break;
            }

            //some WPF FrameworkElement may has a RenderTransform with a not(0, 0) RenderTransformOrigin
            if (_uiElement != null)
            {
                // InitMatrix and OnScaleRotate compute offsets relative to the element's top-left,
                // so any other origin would shift the results.
                _uiElement.RenderTransformOrigin = new Point(0, 0);
            }

            //determin
            isDragRotateEnabled = false;
            if (Manager.TouchIDs.Count == 1)
            {
                UIElement uie = UIElement;
                if (uie != null)
                {
                    lastFirstDownFrame = e.FrameID;
                    dragTotalAngle = 0;

                    // A zero-sized element leaves drag-rotate off, so a single finger plain-drags
                    // it.
                    if (uie.RenderSize.Width > 0 && uie.RenderSize.Height > 0)
                    {
                        Point ptr = e.GetPosition(uie);
                        
                        // The middle region runs from 20% to 80% of each side, for example (40,20)
                        // to (160,80) on a 200×100 element. A touch inside it gives a plain drag;
                        // a touch outside gives drag-rotate.
                        Rect midrect = new Rect(new Point(uie.RenderSize.Width * 0.2, uie.RenderSize.Height * 0.2),
                                new Point(uie.RenderSize.Width * 0.8, uie.RenderSize.Height * 0.8));
                        centerOnScreenPt = uie.PointToScreen(new Point(uie.RenderSize.Width / 2, uie.RenderSize.Height / 2));
                        // This finger-to-center radius is fixed for the whole drag and sets how
                        // far the synthetic second point sits from the finger.
                        dragCenterDist = Point.Subtract(centerOnScreenPt, new Point(e.X, e.Y)).Length;

                        //当第一个触碰点位于UIElement中间20%时，则不响应单指拖动、旋转操作 .
                        if (!midrect.Contains(ptr))
                        {
                            isDragRotateEnabled = true;
                        }
                    }
                }
            }
        }

        public override void TouchUpHandler(TouchEventArgs e)
        {
            if(Manager.TouchIDs.Count == 1)
            {
                // With lastTouchCount at 0, the next frame that has touches only sets lastCenter,
                // so the jump between the old and new centers is never taken as velocity.
                lastTouchCount = 0;
            }

            base.TouchUpHandler(e);
        }

        /// <summary>
        /// for single-touch mouse moving-like action, and dual-touch zoom-rotate
        /// support inertia
        /// </summary>
        protected internal override void OnFrame(long frameID)
        {
            if (UIElement == null)
            {
                return;
            }

            //handle translate speed.start inertia.
            if (Manager.TouchIDs.Count > 0)
            {
                if (isMovingCurrFrame)
                {
                    center.X = 0;
                    center.Y = 0; 
                    
                    for (int i = 0; i < Manager.TouchIDs.Count; i++)
                    {
                        int touchID = Manager.TouchIDs[i];
                        var blobInfo = Manager.GetBlobInfo(touchID);

                        center.X += blobInfo.X;
                        center.Y += blobInfo.Y;
                    }

                    center.X = center.X / Manager.TouchIDs.Count;
                    center.Y = center.Y / Manager.TouchIDs.Count;

                    // Velocity is taken only when the finger count matches the previous frame,
                    // because adding or removing a finger moves the mean without any real motion.
                    if (lastTouchCount == Manager.TouchIDs.Count)
                    {
                        //speed vector calculation, to apply on inertia
                        speedVector = (center - lastCenter);
                    }

                    lastCenter = center;
                    lastTouchCount = Manager.TouchIDs.Count;
                }
                else
                {
                    // A pause before release therefore leaves no inertia.
                    speedVector.X = 0;
                    speedVector.Y = 0;
                }
            }
            else
            {
                // Runs on each frame with no touches; velocity left from the last moving frame
                // drives it.
                if (IsInertiaEnabled == true)
                {
                    //this frame is trigered by inertia
                    Point screenOffPt = _uiElement.PointToScreen(new Point(_uiElement.RenderSize.Width / 2, _uiElement.RenderSize.Height / 2));
                    if (BoundRect != null)
                    {
                        // The center is projected one step ahead; inertia stops as soon as that
                        // point would fall outside BoundRect.
                        screenOffPt.X += speedVector.X;
                        screenOffPt.Y += speedVector.Y;

                        if (TouchUtil.RectContainPoint(BoundRect.Value, screenOffPt) == false)
                        {
                            speedVector.X = speedVector.Y = 0;
                        }
                    }
                                     
                    if (TouchUtil.AreClose(speedVector.X, 0) && TouchUtil.AreClose(speedVector.Y, 0))
                    {
                        return;
                    }

                    // Damping is applied before moving, so the first inertia step is already 0.85
                    // of the release velocity.
                    speedVector.X *= TranslateDamping;
                    speedVector.Y *= TranslateDamping;

                    // Appended to the current transform, not to startMatrix, because no gesture
                    // snapshot applies during inertia.
                    Matrix m = UIElement.RenderTransform.Value;
                    m.Translate(speedVector.X, speedVector.Y);
                    UIElement.RenderTransform = new MatrixTransform(m);
                }
            }

            if (isMovingCurrFrame) //check is moving to anti tremble of touch panel
            {
                if (CanvasParent == null)
                {
                    return;
                }

                if (Manager.TouchIDs.Count == 0)
                {
                    return;
                }

                UIElement uiElement = UIElement;
                switch (Manager.TouchIDs.Count)
                {
                    case 1:
                        // For 4 frames after a two-finger update, single-finger input is ignored,
                        // so lifting one finger of a pinch does not hand the element to the
                        // remaining finger mid-motion.
                        if (IsTooClose(frameID, lastZoomRotateFrame, 4))
                        {
                            return;
                        }

                        var  blob0 = Manager.GetBlobInfo(Manager.TouchIDs[0]);

                        //搞定紧挨着的单指touch-down时错误坐标问题.
                        if (IsTooClose(frameID, lastFirstDownFrame, 1))
                        {
                            // In the down frame and the one after, only the reference point is
                            // recorded.
                            lastDragPoint = blob0.Center;
                            return;
                        }

                        if (!blob0.IsMoving) //取消blob单独移动时的影响 .
                            return;

                        if (isDragRotateEnabled)
                        {
                            // A gap since the last drag frame starts a new gesture. The finger and
                            // the element center act as a two-point pair, so their midpoint
                            // becomes the pivot.
                            if (lastDragFrame < frameID - 1)
                            {
                                centerOnScreenPt = uiElement.PointToScreen(new Point(uiElement.RenderSize.Width / 2, uiElement.RenderSize.Height / 2)); //防止 缩放;
                                OnScaleRotateBegin(new Point(blob0.X, blob0.Y), centerOnScreenPt); //fake one
                            }
                            else
                            {
                                Vector motionVector = Point.Subtract(blob0.Center, lastDragPoint);
                                Point fakePt = Point.Add(centerOnScreenPt, motionVector);

                                // Vector from the element center to the finger. The angle between
                                // it and the movement is clamped; for example, a motion at right
                                // angles gives 90 degrees, cut to about 5.73.
                                Vector oriVect = Point.Subtract(blob0.Center, centerOnScreenPt);
                                double deltaAngle = Vector.AngleBetween(oriVect, motionVector);
                                if (Math.Abs(deltaAngle) > maxDragRotateStepAngle)
                                {
                                    if (deltaAngle > 0)
                                    {
                                        deltaAngle = maxDragRotateStepAngle; //逆时针
                                    }
                                    else
                                    {
                                        deltaAngle = -maxDragRotateStepAngle; //顺时针
                                    }
                                }

                                // The total turn since touch-down is applied to the current
                                // radius, then set to length dragCenterDist. That places a
                                // synthetic second point on the far side of the center, so one
                                // finger acts like a two-finger rotation.
                                dragTotalAngle += deltaAngle;

                                Matrix tmpMatrix = new Matrix();
                                tmpMatrix.Rotate(dragTotalAngle);
                                oriVect = Vector.Multiply(oriVect, tmpMatrix);
                                oriVect.Normalize();

                                oriVect.X *= dragCenterDist;
                                oriVect.Y *= dragCenterDist;
                                fakePt = Point.Subtract(blob0.Center, oriVect);

                                OnScaleRotate(blob0.Center, fakePt);

                                // Re-measured after the transform changes, so the next frame's
                                // radius starts from the moved center.
                                centerOnScreenPt = uiElement.PointToScreen(new Point(uiElement.RenderSize.Width / 2, uiElement.RenderSize.Height / 2));
                            }
                            lastDragPoint = blob0.Center;
                        }
                        else
                        {
                            // Plain drag, used when the first touch landed in the middle region;
                            // it keeps the element's angle and scale.
                            if (lastDragFrame < frameID - 1)
                            {
                                OnDragMoveBegin(new Point(blob0.X, blob0.Y));
                            }
                            else
                            {
                                OnDragMove(new Point(blob0.X, blob0.Y));
                            }
                        }

                        // Lets the next frame tell a continuing drag from a new one.
                        lastDragFrame = frameID;
                        break;
                    case 2:
                        var obj0 = Manager.GetBlobInfo(Manager.TouchIDs[0]);
                        var obj1 = Manager.GetBlobInfo(Manager.TouchIDs[1]);
                        // Runs only when at least one of the two points moved.
                        if(!obj0.IsMoving && !obj1.IsMoving)  //取消单独移动blob时对双指动作造成的影响 .
                            return;

                        // The first 2 frames after the second finger lands are ignored.
                        if (IsTooClose(frameID, lastSecondDownFrame, 2))
                        {
                            return;
                        }

                        // Restarts from a fresh snapshot whenever the previous frame had no
                        // two-finger update, for example after a switch from one finger.
                        if (lastZoomRotateFrame < frameID - 1)
                        {
                            //canvas坐标系下 .
                            OnScaleRotateBegin(obj0.Center, obj1.Center);
                        }
                        else
                        {
                            //canvas坐标系下 .
                            OnScaleRotate(obj0.Center, obj1.Center);
                        }

                        //for detect if 2-finger-touch change to 1-finger-touch, avoid snake
                        lastZoomRotateFrame = frameID;
                        // Three or more fingers are not handled here.
                        break;
                }

                isMovingCurrFrame = false;
            }
        }

        /// <summary>
        /// True when curFrame is within frameThreshold frames after actionFrame, for example 105
        /// against 103 with threshold 2.
        /// </summary>
        private bool IsTooClose(long curFrame, long actionFrame, long frameThreshold)
        {

            return (curFrame - actionFrame) <= frameThreshold;
        }

        protected void OnDragMoveBegin(Point pt)
        {
            // The drag moves the snapshot by the total offset from this point, so errors from one
            // frame do not build up.
            _startPt0 = pt;
            InitMatrix(_uiElement);
        }

        protected void OnDragMove(Point pt)
        {
            if (_isDragable)
            {
                Matrix m = startMatrix; //将m初始化为成员 .
                // For example, a start of (100,100) and a current point of (130,90) translate
                // startMatrix by (30,-10). When CanDrag is false nothing moves.
                m.Translate(pt.X - _startPt0.X, pt.Y - _startPt0.Y);
                _uiElement.RenderTransform = new MatrixTransform(m);
            }
        }

        internal void OnScaleRotateBegin(Point pt0, Point pt1)
        {
            // Base distance for the scale ratio. The midpoint, turned into element-local
            // coordinates, is the content point that will follow the fingers.
            _startScaleDist = Point.Subtract(pt0, pt1).Length;
            _rotateCenter = new Point((pt0.X + pt1.X) / 2, (pt0.Y + pt1.Y) / 2);
            _localCenter = _uiElement.PointFromScreen(_rotateCenter);
            // Starting direction from the first point to the second, in radians.
            _startAngle = Math.Atan2(pt1.Y - pt0.Y, pt1.X - pt0.X);
            InitMatrix(_uiElement);
            currRotateAngle = _startMatrixAngle;
        }

        internal void OnScaleRotate(Point pt0, Point pt1)
        {
            UIElement o = (UIElement)Obj;

            // The window's Left and Top are removed before the matrix math and added back at the
            // end.
            Point canvasOffset = new Point(_windowParent.Left, _windowParent.Top);

            // Matrix is a struct, so this copy leaves the snapshot untouched.
            Matrix m = startMatrix;
            double dist0 = _startScaleDist;
            double dist1 = Point.Subtract(pt0, pt1).Length;

            double scaleMul = 1;
            double angle =  0;
            
            if (dist1 > TouchMinGap) //两个touchID的最小像素距离，如果此时两指缩放或旋转，则无响应 .
            {
                // For example, a start distance of 200 and a current distance of 300 give 1.5,
                // which is then clamped to the ratios from InitMatrix. A start distance of 0 gives
                // infinity, which the clamp reduces to the maximum.
                scaleMul = dist1 / dist0;
                if (scaleMul > _scaleMaxRatio)
                {
                    scaleMul = _scaleMaxRatio;
                }

                if (scaleMul < _scaleMinRatio)
                {
                    scaleMul = _scaleMinRatio;
                }

                double nowAngle = Math.Atan2(pt1.Y - pt0.Y, pt1.X - pt0.X);
                angle = nowAngle - _startAngle;
                // Skips changes below the rotation dead band when scale is near 1, avoiding
                // redraws from hand tremor. The angle is made absolute, like currRotateAngle.
                if (Math.Abs(_startMatrixAngle + angle - currRotateAngle) < rotateIntervalAngle && TouchUtil.AreClose(scaleMul, 1))
                {
                    return;
                }

                _rotateCenter = new Point((pt0.X + pt1.X) / 2, (pt0.Y + pt1.Y) / 2);
                // Removing both offsets puts the element's origin at zero, so the rotation and
                // scale turn about its top-left.
                m.Translate(-canvasOffset.X, -canvasOffset.Y);                          //Now Canvas Coordination
                m.Translate(-startMatrix.OffsetX, -startMatrix.OffsetY);        //Local Coordination
                if (CanRotate)
                    m.Rotate(angle * RADIAN2DEGREEFACTOR);
                if (CanScale)
                    m.Scale(scaleMul, scaleMul);

                // Chooses the offset that maps _localCenter, after rotation and scale, onto the
                // current midpoint, so the content grabbed at Begin stays under the fingers.
                double newOffsetX = _rotateCenter.X - _localCenter.X * m.M11 - _localCenter.Y * m.M21;
                double newOffsetY = _rotateCenter.Y - _localCenter.X * m.M12 - _localCenter.Y * m.M22;
                // The layout offset found by InitMatrix is taken out, because the transform adds
                // to the element's own position.
                m.Translate(newOffsetX - startOffsetX, newOffsetY - startOffsetY);
                m.Translate(canvasOffset.X, canvasOffset.Y);

                // The dead-band test compares later frames with this absolute angle.
                currRotateAngle = _startMatrixAngle + angle;
                o.RenderTransform = new MatrixTransform(m);
            }
        }

        private void InitMatrix(UIElement obj)
        {
            // The angle and scale X of the existing transform are taken from the snapshot, so
            // further scaling is limited relative to the current size.
            startMatrix = obj.RenderTransform.Value;
            _startMatrixAngle = TouchUtil.CalMatrixAngle(ref startMatrix);          //只能获取matrix的初始角度
            _startScaleRatio = TouchUtil.CalMatrixScaleX(ref startMatrix, _startMatrixAngle);

            #region calculate scale floor/ceil ratio
            // For example, a 200×100 element at scale 1 with sizes 120 and 4096 gives floors 0.6
            // and 1.2 and ceilings 20.48 and 40.96. The larger floor (1.2) and the smaller ceiling
            // (20.48) apply, so neither side goes below 120 or above 4096.
            double scaledWidth = obj.RenderSize.Width * _startScaleRatio;
            double scaledHeight = obj.RenderSize.Height * _startScaleRatio;
            double ceilWidthRatio = _scaleMaxSize / scaledWidth;
            double floorWidthRatio = _scaleMinSize / scaledWidth;
            double ceilHeightRatio = _scaleMaxSize / scaledHeight;
            double floorHeightRatio = _scaleMinSize / scaledHeight;

            // A zero-sized side gives an infinite ratio; in that case the bounds fall back to 0.25
            // and 4.
            if (Double.IsInfinity(floorHeightRatio))
                floorHeightRatio = 0.25;
            if (Double.IsInfinity(ceilHeightRatio))
                ceilHeightRatio = 4;
            if (Double.IsInfinity(floorWidthRatio))
                floorWidthRatio = 0.25;
            if (Double.IsInfinity(ceilWidthRatio))
                ceilWidthRatio = 4;

            _scaleMinRatio = floorWidthRatio > floorHeightRatio ? floorWidthRatio : floorHeightRatio;
            _scaleMaxRatio = ceilWidthRatio > ceilHeightRatio ? ceilHeightRatio : ceilWidthRatio;
            #endregion

            //for resolve the offset of canvas
            Point screenOffPt = _uiElement.PointToScreen(new Point(0, 0));
            // The element's screen origin minus its transform offset, which is where it would sit
            // untransformed. OnScaleRotate needs this to turn a screen offset into a transform
            // offset.
            startOffsetX = screenOffPt.X - _uiElement.RenderTransform.Value.OffsetX;
            startOffsetY = screenOffPt.Y - _uiElement.RenderTransform.Value.OffsetY;
        }

        /// <summary>
        /// NaN until the first InitMatrix call.
        /// </summary>
        private double startOffsetX = double.NaN;
        private double startOffsetY = double.NaN;

        //for rotate
        private bool isDragRotateEnabled;
        private Point lastDragPoint;
        /// <summary>
        /// Degrees accumulated by single-finger drag-rotate; reset on each first touch-down.
        /// </summary>
        private double dragTotalAngle = 0;

        //for drag + center rotate
        private Point centerOnScreenPt = new Point();
        private double dragCenterDist = 0;
        
        Matrix startMatrix;
        double _startMatrixAngle;
        double _startScaleRatio;
        double _startScaleDist;
        double _startAngle;
        /// <summary>
        /// Absolute angle last applied by OnScaleRotate, reset to the snapshot angle at every
        /// Begin.
        /// </summary>
        double currRotateAngle;

        Point _localCenter;
        Point _rotateCenter;
        Point _startPt0;
    }
}
