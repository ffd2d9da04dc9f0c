/*
 * Runs a multi-touch drag, scale and rotate manipulation frame by frame. ManipulationProcessor
 * derives velocities from the touches, DSRSmoothor filters them in place, DSRManipulator's
 * DragScaleRotate applies them, and DSRInertia records each applied frame. Once all touches are
 * lifted, the recorded motion is replayed as decaying inertia around the last known center. When
 * the inertia dies out, or when inertia is disabled, IsActive is cleared.
 */
using System;
using System.Windows;


namespace RALNOLIO.Multitouch
{
    public class MultiDragScaleRotate : DSRManipulator
    {
        #region Members

        Point? lastCenter;
        ManipulationProcessor _processor;
        DSRInertia _inertia;
        DSRSmoothor _smoothor;
        Random rdm = new Random();

        #endregion

        #region Properties

        public int MaxTouchCount { get; set; }
        public int MinTouchCount { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Defaults: drag, rotate, scale and inertia all on, no bound, and scale size limits of 120
        /// and 4096.
        /// </summary>
        public MultiDragScaleRotate()
            : this(true, true, true, true, null, 120, 4096)
        {
        }

        public MultiDragScaleRotate(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, Rect? bound)
            : this(isDragable, isRotatable, isScaleable, isInertialEnable, bound, 120, 4096)
        {
        }

        public MultiDragScaleRotate(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, Rect? bound, double scaleMinSize, double scaleMaxSize)
            : base(isDragable, isRotatable, isScaleable, isInertialEnable, bound, scaleMinSize, scaleMaxSize)
        {
            _processor = new ManipulationProcessor(this);
            _smoothor = new DSRSmoothor();
            _inertia = new DSRInertia();
            // Touch counts from 1 to 12 are processed; other nonzero counts do nothing.
            MaxTouchCount = 12;
            MinTouchCount = 1;
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Initialize manipulator with default params
        /// </summary>
        protected override void InitManipulator()
        {
            base.InitManipulator();
            // All three collaborators are reset together, so a new manipulation carries no
            // velocity or history from the last one.
            _processor.Init();
            _smoothor.Init();
            _inertia.Init();
            this.IsActive = true;
        }

        protected internal override void OnFrame(Int64 frameID)
        {
            if (this.UIObj == null) return;

            int count = Manager.TouchIDs.Count;
            // Example: with the defaults, 13 touches neither manipulate nor start inertia.
            if (count >= MinTouchCount && count <= MaxTouchCount)
            {
                _processor.process();

                if (_processor.isValidFrame)
                {
                    // Smoothing writes back onto _processor, so the calls below read smoothed
                    // values.
                    _smoothor.smooth(_processor);
                    lastCenter = _processor.lastCenter;
                    // first process DSR, judge is manipulated part, and then calculate the inertia
                    // The returned offset, later will be used in inertia process
                    DragScaleRotate(_processor.lastCenter, _processor.translateVelocity, _processor.scaleVelocity + 1, _processor.angleVelocity, false);
                    // Smoothed velocities are buffered for inertia, together with the touch count
                    // that separates single drags from multi-touch.
                    _inertia.updateFrame(frameID, _processor.translateVelocity, _processor.scaleVelocity, _processor.angleVelocity, count);
                }
            }
            else if (count == 0)
            {
                if (this.IsInertiaEnabled)
                {
                    // calculate the velocity from last frame
                    _inertia.calculateFrame(frameID);
                    if (_inertia.isValidFrame)
                    {
                        // hard code part, previous scale, rotate and translate values are discarded
                        _inertia.translate = DragScaleRotate(lastCenter, _inertia.translate, 1 + _inertia.scale, _inertia.rotate, true);
                        // Each inertia frame moves lastCenter by the applied translation, so scale
                        // and rotation keep pivoting on the moving content.
                        Point center = lastCenter.Value;
                        center.Offset(_inertia.translate.X, _inertia.translate.Y);
                        lastCenter = center;
                    }
                    else
                    {
                        // Inertia has run out, so the manipulator stops.
                        this.IsActive = false;
                    }
                }
                else
                {
                    this.IsActive = false;
                }
            }
        }

        #endregion
    }


}
