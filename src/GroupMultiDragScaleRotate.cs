/*
 * Moves, rotates and scales the element it is attached to by rewriting its RenderTransform. On the
 * first touch, TouchDownHandler clears prior state, caches the element and its Canvas parent,
 * folds Canvas.Left and Top into the transform and starts the frame run; every touch also raises
 * the element above its siblings. While Manager reports touches, OnFrame asks the
 * GroupManipulationProcessor for the pivot and velocities, applies them through dragScaleRotate
 * and keeps clamped copies as inertia. Once all touches lift, OnFrame replays those velocities
 * with damping until they fall under small thresholds; StopEnterFrame then resets the processor
 * and velocity state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RALNOLIO.Multitouch
{
    public class GroupMultiDragScaleRotate : BaseGesture
    {
        #region global constants

        /// <summary>
        /// A single-touch phase shorter than this many frames does not set the inertia; the
        /// velocities saved when it began are used instead.
        /// </summary>
        const uint VALIDE_OPERATION_CONTINUE_FRAME = 50;
        /// <summary>
        /// Five degrees in radians, about 0.087; the inertial angle velocity is clamped to plus or
        /// minus this per frame.
        /// </summary>
        const double MAX_INERTIA_ROTATE_ANGLE = 5 * Math.PI / 180;
        /// <summary>
        /// Limit on translation speed for inertia in each axis, in pixels per frame, either way.
        /// </summary>
        const double MAX_INERTIA_TRANSLATE_DIST = 30d;
        
        #endregion

        #region private flags
        private bool _isDragable;
        private bool _isRotatable;
        private bool _isScaleable;
        /// <summary>
        /// Bounds, in RenderSize units, on the scaled width and height that dragScaleRotate allows.
        /// </summary>
        private double scaleMinSize = 120;
        private double scaleMaxSize = 4096;
        /// <summary>
        /// Only set here, so every touch down raises the element.
        /// </summary>
        private bool _bPermitBringtoFront = true;
        private bool _isInertiaEnabled = true;
        #endregion

        #region public access flags
        public bool IsDragable
        {
            get { return _isDragable; }
            set { this._isDragable = value; }
        }

        public bool IsRotatable
        {
            get { return _isRotatable; }
            set { this._isRotatable = value; }
        }

        public bool IsScaleable
        {
            get { return _isScaleable; }
            set { this._isScaleable = value; }
        }

        public bool IsInertiaEnabled
        {
            get { return _isInertiaEnabled; }
            set { _isInertiaEnabled = value; }
        }
        #endregion

        #region Object's properties
        private Canvas CanvasParent;
        private UIElement UIObj;
        #endregion

        #region Restricted Bound Rectangle
        /// <summary>
        /// Per-frame multipliers for inertia velocities: at 0.9 a translation speed of 10 drops to
        /// 9, then 8.1, and so on.
        /// </summary>
        private double _scaleDamping = 0.9;
        private double _translateDamping = 0.9;
        private double _angleDamping = 0.85;
        /// <summary>
        /// When set, inertial movement is halted on any frame whose moved element centre falls
        /// outside this rectangle; movement under touch is not tested against it.
        /// </summary>
        private Rect? _boundRect = null;
        public Rect? BoundRect
        {
            get { return _boundRect; }
            set { _boundRect = value; }
        }

        public double AngleDamping
        {
            get { return _angleDamping; }
            set { _angleDamping = value; }
        }

        public double TranslateDamping
        {
            get { return _translateDamping; }
            set { _translateDamping = value; }
        }

        public double ScaleDamping
        {
            get { return _scaleDamping; }
            set { _scaleDamping = value; }
        }
        #endregion

        /// <summary>
        /// Enables drag, rotate, scale and inertia, with no bound and the 120 to 4096 size limits.
        /// </summary>
        public GroupMultiDragScaleRotate()
            : this(true, true, true, true, null, 120d, 4096d)
        {
        }

        public GroupMultiDragScaleRotate(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, Rect? bound)
            : this(isDragable, isRotatable, isScaleable, isInertialEnable, bound, 120d, 4096d)
        {
        }

        public GroupMultiDragScaleRotate(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, Rect? bound, double scaleMinSize, double scaleMaxSize)
        {
            _isDragable = isDragable;
            _isRotatable = isRotatable;
            _isScaleable = isScaleable;
            _isInertiaEnabled = isInertialEnable;
            _boundRect = bound;
            this.scaleMinSize = scaleMinSize;
            this.scaleMaxSize = scaleMaxSize;
            // The processor is built with a reference to this gesture and supplies every frame's
            // pivot and velocities.
            _processor = new GroupManipulationProcessor(this);
        }


        /// <summary>
        /// Resets counters only when the run is off, so repeated calls during a run keep the
        /// current operation tracking.
        /// </summary>
        private void StartEnterFrame()
        {
            if (!isEnterFrameOn)
            {
                operationContinueFrame = 0;
                enterFrameID = 1;
                lastOperationMode = ManipulationType.OPERATION_NONE;
                isEnterFrameOn = true;
            }
        }
        /// <summary>
        /// Unlike StartEnterFrame, the resets below run even if the run is already off, leaving the
        /// processor, velocities and pivot empty for the next gesture.
        /// </summary>
        private void StopEnterFrame()
        {
            if (isEnterFrameOn)
            {
                isEnterFrameOn = false;
                enterFrameID = 1;
            }

            _processor.Init();
            lastOperationMode = ManipulationType.OPERATION_NONE;

            inertiaTranslateVelocity.X = 0;
            inertiaTranslateVelocity.Y = 0;
            inertiaAngleVelocity = 0;
            inertiaScaleVelocity = 0;

            lastInertiaTranslateVelocity.X = 0;
            lastInertiaTranslateVelocity.Y = 0;
            lastInertiaScaleVelocity = 0;
            lastInertiaAngleVelocity = 0;

            lastCenter = null;
        }

        internal protected override void Dispose()
        {
            StopEnterFrame();
            base.Dispose();
        }

        GroupManipulationProcessor _processor;

        bool isEnterFrameOn = false;
        
        int enterFrameID = 1;

        /// <summary>
        /// Pivot from the last valid frame, in screen coordinates; inertia rotates and scales about
        /// it.
        /// </summary>
        Point? lastCenter = null;
        /// <summary>
        /// Current inertia velocities, refreshed on each valid touch frame and decayed on each
        /// inertia frame.
        /// </summary>
        Vector inertiaTranslateVelocity = new Vector();
        /// <summary>
        /// Snapshots of the inertia velocities taken when the operation mode last changed, restored
        /// after short single-touch phases.
        /// </summary>
        Vector lastInertiaTranslateVelocity = new Vector();
        
        ManipulationType lastOperationMode = ManipulationType.OPERATION_NONE;
        /// <summary>
        /// Valid frames counted since the last mode change.
        /// </summary>
        uint operationContinueFrame = 0;

        double inertiaScaleVelocity = 0;
        double inertiaAngleVelocity = 0;

        double lastInertiaScaleVelocity = 0;
        double lastInertiaAngleVelocity = 0;

        
        /// <summary>
        /// Only the first touch of a gesture resets state and rebases the transform; later touches
        /// join the running gesture.
        /// </summary>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            int touchCount = this.Manager.TouchIDs.Count;
            if (touchCount == 1)
            {
                this.StopEnterFrame();
                this.InitParent();
                initTransformMatrix();
                this.StartEnterFrame();
            }
            BringToFront();
        }
       
        /// <summary>
        /// UIObj and CanvasParent are looked up once and cached; CanvasParent stays null unless the
        /// element is a FrameworkElement whose Parent is a Canvas.
        /// </summary>
        private void InitParent()
        {
            if (this.UIObj == null)
            {
                this.UIObj = this.Obj as UIElement;
            }
            if (UIObj == null)
                return;

            if (CanvasParent == null)
            {
                var ui = this.Obj as FrameworkElement;
                if (ui != null)
                {
                    CanvasParent = ui.Parent as Canvas;
                }              
            }
        }

        private void BringToFront()
        {
            if (_bPermitBringtoFront)
            {
                if (CanvasParent != null)
                {
                    // Removing and re-adding moves the element to the end of Children, which draws
                    // it above siblings with the same ZIndex.
                    CanvasParent.Children.Remove(UIObj);
                    CanvasParent.Children.Add(UIObj);
                }
            }
        }

        /// <summary>
        /// init trasform matrix:clear Left,Top properties to 0,push old to RenderTransform value.
        /// notice: this method can't be invoked in the frame,shold be invoked out of the frame.
        /// </summary>
        private void initTransformMatrix()
        {
            if (UIObj != null)
            {
                // Example: Left 100 with Top unset appends a translation of (100, 0) to the
                // matrix, and both are then set to 0, so the offset now lives in RenderTransform.
                double deltaX = (double)UIObj.GetValue(Canvas.LeftProperty);
                double deltaY = (double)UIObj.GetValue(Canvas.TopProperty);
                // A position that was never set (NaN) adds no offset on its axis, and Left and Top
                // are both set to 0 below.
                if (!double.IsNaN(deltaX) || !double.IsNaN(deltaY))
                {
                    Matrix oldm = UIObj.RenderTransform.Value;
                    oldm.Translate(double.IsNaN(deltaX) ? 0 : deltaX, double.IsNaN(deltaY) ? 0 : deltaY);
                    UIObj.RenderTransform = new MatrixTransform(oldm);
                }
                UIObj.SetValue(Canvas.LeftProperty, 0d);
                UIObj.SetValue(Canvas.TopProperty, 0d);
                // Origin (0,0) makes the matrix apply from the element's top-left corner rather
                // than from a point relative to its size.
                UIObj.RenderTransformOrigin = new Point(0, 0);
            }
        }

      
        

        protected internal override void OnFrame(long frameID)
        {
            this.enterFrameID = (int)frameID;

            if (this.Manager.TouchIDs.Count() > 0)
            {
                _processor.Calculate(frameID);

                // Calculate may report an invalid frame; then nothing is applied or tracked for
                // that frame.
                if (_processor.IsValidCalculation)
                {
                    // ScaleVelocity is a relative change, so 1 is added to form a ratio: 0.05
                    // becomes 1.05, a 5% growth. Passing false skips the bound test.
                    dragScaleRotate(_processor.LastCenter, _processor.TranslateVelocity, _processor.ScaleVelocity + 1, _processor.AngleVelocity, false);

                    // On a mode change, the current inertia velocities are saved before this frame
                    // overwrites them, and the frame counter restarts.
                    if (lastOperationMode != _processor.OperationMode)
                    {
                        lastOperationMode = _processor.OperationMode;
                        operationContinueFrame = 0;

                        lastInertiaTranslateVelocity = inertiaTranslateVelocity;
                        lastInertiaScaleVelocity = inertiaScaleVelocity;
                        lastInertiaAngleVelocity = inertiaAngleVelocity;
                    }

                    if (IsDragable)
                    {
                        // Each axis is clamped to ±30, so a reading of (45, -50) is kept as (30,
                        // -30).
                        inertiaTranslateVelocity = _processor.TranslateVelocity;
                        if (inertiaTranslateVelocity.X > MAX_INERTIA_TRANSLATE_DIST)
                            inertiaTranslateVelocity.X = MAX_INERTIA_TRANSLATE_DIST;
                        if (inertiaTranslateVelocity.Y > MAX_INERTIA_TRANSLATE_DIST)
                            inertiaTranslateVelocity.Y = MAX_INERTIA_TRANSLATE_DIST;
                        if (inertiaTranslateVelocity.X < -MAX_INERTIA_TRANSLATE_DIST)
                            inertiaTranslateVelocity.X = -MAX_INERTIA_TRANSLATE_DIST;
                        if (inertiaTranslateVelocity.Y < -MAX_INERTIA_TRANSLATE_DIST)
                            inertiaTranslateVelocity.Y = -MAX_INERTIA_TRANSLATE_DIST;
                    }

                    if (IsRotatable)
                    {
                        // A zero reading keeps the previous inertia angle, decayed by
                        // AngleDamping, instead of dropping it to zero.
                        inertiaAngleVelocity = _processor.AngleVelocity == 0 ? inertiaAngleVelocity * _angleDamping : _processor.AngleVelocity;
                        if (inertiaAngleVelocity > MAX_INERTIA_ROTATE_ANGLE)
                            inertiaAngleVelocity = MAX_INERTIA_ROTATE_ANGLE;
                        if (inertiaAngleVelocity < -MAX_INERTIA_ROTATE_ANGLE)
                            inertiaAngleVelocity = -MAX_INERTIA_ROTATE_ANGLE;
                    }

                    if (IsScaleable)
                    {
                        // Same hold-and-decay rule for scale, with no clamp.
                        inertiaScaleVelocity = _processor.ScaleVelocity == 0 ? inertiaScaleVelocity * _scaleDamping : _processor.ScaleVelocity;
                    }
                    operationContinueFrame++;
                    lastCenter = _processor.LastCenter;

                }
            }
            else
            {
                if (IsInertiaEnabled)
                {
                    // If the last applied mode was single-touch, the processor now reports another
                    // mode and that phase lasted under 50 frames, the velocities saved when it
                    // began replace the current ones.
                    if (lastOperationMode == ManipulationType.OPERATION_SINGLE
                        && _processor.OperationMode != ManipulationType.OPERATION_SINGLE
                        && operationContinueFrame < VALIDE_OPERATION_CONTINUE_FRAME)
                    {
                        inertiaTranslateVelocity = lastInertiaTranslateVelocity;
                        inertiaScaleVelocity = lastInertiaScaleVelocity;
                        inertiaAngleVelocity = lastInertiaAngleVelocity;

                        operationContinueFrame = 0;
                    }

                    // Inertia ends once translation is under 0.2 on both axes and scale and angle
                    // are under 0.01; at 0.9 damping a speed of 10 needs 38 frames to fall below
                    // 0.2.
                    if (Math.Abs(inertiaTranslateVelocity.X) < 0.2
                        && Math.Abs(inertiaTranslateVelocity.Y) < 0.2
                        && Math.Abs(inertiaScaleVelocity) < 0.01
                        && Math.Abs(inertiaAngleVelocity) < 0.01)
                    {
                        StopEnterFrame();
                        return;
                    }
                    // isInertia true lets BoundRect stop the movement on this step.
                    dragScaleRotate(lastCenter, inertiaTranslateVelocity, 1 + inertiaScaleVelocity, inertiaAngleVelocity, true);
                    // The pivot moves with the element, so the next step turns and scales about
                    // the same point of it.
                    lastCenter = lastCenter.Value + inertiaTranslateVelocity;
                   
                    // Decay is applied after the step, so the first inertial frame moves at the
                    // full release speed.
                    inertiaTranslateVelocity.X *= _translateDamping;
                    inertiaTranslateVelocity.Y *= _translateDamping;
                    inertiaScaleVelocity *= _scaleDamping;
                    inertiaAngleVelocity *= _angleDamping;
                }
                else
                {
                    // Without inertia, the gesture stops on the first frame with no touches.
                    StopEnterFrame();
                }

               
            }
        }


        private void onEnterFrame(object sender, EventArgs e)
        {
            if (this.Manager.TouchIDs.Count() > 0)
            {
                _processor.Calculate(enterFrameID);

                if (_processor.IsValidCalculation)
                {
                    dragScaleRotate(_processor.LastCenter, _processor.TranslateVelocity, _processor.ScaleVelocity + 1, _processor.AngleVelocity, false);

                    if (lastOperationMode != _processor.OperationMode)
                    {
                        lastOperationMode = _processor.OperationMode;
                        operationContinueFrame = 0;

                        lastInertiaTranslateVelocity = inertiaTranslateVelocity;
                        lastInertiaScaleVelocity = inertiaScaleVelocity;
                        lastInertiaAngleVelocity = inertiaAngleVelocity;
                    }

                    if (IsDragable)
                    {
                        inertiaTranslateVelocity = _processor.TranslateVelocity;
                        if (inertiaTranslateVelocity.X > MAX_INERTIA_TRANSLATE_DIST)
                            inertiaTranslateVelocity.X = MAX_INERTIA_TRANSLATE_DIST;
                        if (inertiaTranslateVelocity.Y > MAX_INERTIA_TRANSLATE_DIST)
                            inertiaTranslateVelocity.Y = MAX_INERTIA_TRANSLATE_DIST;
                        if (inertiaTranslateVelocity.X < -MAX_INERTIA_TRANSLATE_DIST)
                            inertiaTranslateVelocity.X = -MAX_INERTIA_TRANSLATE_DIST;
                        if (inertiaTranslateVelocity.Y < -MAX_INERTIA_TRANSLATE_DIST)
                            inertiaTranslateVelocity.Y = -MAX_INERTIA_TRANSLATE_DIST;
                    }

                    if (IsRotatable)
                    {
                        inertiaAngleVelocity = _processor.AngleVelocity == 0 ? inertiaScaleVelocity * _angleDamping : _processor.AngleVelocity;
                        if (inertiaAngleVelocity > MAX_INERTIA_ROTATE_ANGLE)
                            inertiaAngleVelocity = MAX_INERTIA_ROTATE_ANGLE;
                        if (inertiaAngleVelocity < -MAX_INERTIA_ROTATE_ANGLE)
                            inertiaAngleVelocity = -MAX_INERTIA_ROTATE_ANGLE;
                    }

                    if (IsScaleable)
                    {
                        inertiaScaleVelocity = _processor.ScaleVelocity == 0 ? inertiaScaleVelocity * _scaleDamping : _processor.ScaleVelocity;
                    }
                    operationContinueFrame++;
                    lastCenter = _processor.LastCenter;

                }
               
            }
            else
            {
                StopEnterFrame();
            }

            enterFrameID++;
        }

        /// <summary>
        /// Builds the new matrix from the current RenderTransform: it reads the angle and X scale
        /// through TouchUtil, limits ratio to the size bounds, zeroes disabled operations, and
        /// pivots about globalCt converted from screen to Canvas coordinates.
        /// </summary>
        private void dragScaleRotate(Point? globalCt, Vector vect, double ratio, double angle,bool isInertia)
        {
            // Transforms are only applied when the direct parent is a Canvas.
            if (CanvasParent == null) return;
            Matrix matrix = UIObj.RenderTransform.Value;

            double tempAngle = TouchUtil.CalMatrixAngle(ref matrix);
            double tempScaleX = TouchUtil.CalMatrixScaleX(ref matrix, tempAngle);

            double elementWidth = UIObj.RenderSize.Width * tempScaleX;
            double elementHeight = UIObj.RenderSize.Height * tempScaleX;
            
            
            // Centre of the element in screen coordinates, used only for the bound test.
            Point center = UIObj.PointToScreen(new Point(UIObj.RenderSize.Width / 2, UIObj.RenderSize.Height / 2));

            if (IsScaleable)
            {
                double w = elementWidth * ratio;
                double h = elementHeight * ratio;
                // Example: 200×100 at ratio 1.1 would give 220×110; 110 is under 120, so ratio
                // becomes 1.1 × 120 / 110 = 1.2 and the smaller side lands on 120.
                if (w < scaleMinSize || h < scaleMinSize)
                {
                    double min = Math.Min(w, h);
                    ratio = ratio * scaleMinSize / min;
                }
                else if (w > scaleMaxSize || h > scaleMaxSize)
                {
                    // Above the maximum, ratio is reduced so that the larger side lands on
                    // scaleMaxSize.
                    double max = Math.Max(w, h);
                    ratio = ratio * scaleMaxSize / max;
                }
            }
            else
            {
                ratio = 1;
            }
            if (!IsRotatable)
            {
                angle = 0;
            }
            if (!IsDragable)
            {
                vect.X = vect.Y = 0;
            }
            // During inertia the moved centre is tested against BoundRect; outside it, translation
            // is dropped for this frame while rotation and scale still apply.
            if (isInertia && BoundRect != null)
            {
                center.X += vect.X;
                center.Y += vect.Y;
                if (!TouchUtil.RectContainPoint(BoundRect.Value, center))
                {
                    vect.X = vect.Y = 0;
                }
            }
            Point localCt = CanvasParent.PointFromScreen(globalCt.Value);
            // Matrix calls append, so the pivot moves to the origin, the element rotates and then
            // scales about it, and finally shifts back plus the translation vector.
            matrix.Translate(-localCt.X, -localCt.Y);
            if (IsRotatable)
            {
                // The angle arrives in radians; Matrix.Rotate takes degrees.
                matrix.Rotate(angle * 180/Math.PI);
            }
            if (IsScaleable)
            {
                matrix.Scale(ratio, ratio);
            }
            matrix.Translate(vect.X + localCt.X, vect.Y + localCt.Y);

            // A new MatrixTransform replaces the old one on each call.
            UIObj.RenderTransform = new MatrixTransform(matrix);
        }
    }
}
