/*
 * Applies drag, scale and rotate to its object once per frame from live touches, then lets motion
 * coast on inertia after all touches lift. With a touch count inside the min–max range, the
 * processor computes per-frame velocities, the smoother adjusts them, and the result is applied
 * and recorded in the inertia state. With zero touches, inertia frames are applied around the last
 * pivot until they stop being valid, at which point the manipulator deactivates.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    public class SingleDragRotateTest : DSRManipulator
    {
        /// <summary>
        /// Null until the first valid touch frame; afterward it holds the pivot that inertia frames
        /// keep rotating and scaling around.
        /// </summary>
        private Point? lastCenter;

        private Random rdm = new Random();

        public int MaxTouchCount { get; set; }

        public int MinTouchCount { get; set; }



        ManipulationProcessor _processor;
        DSRInertia _inertia;
        DSRSmoothor _smoothor;

        /// <summary>
        /// Enables all four behaviours with no bound and scale sizes from 120 to 4096.
        /// </summary>
        public SingleDragRotateTest()
          : this(true, true, true, true, null, 120, 4096)
        {
        }

        public SingleDragRotateTest(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, Rect? bound)
           : this(isDragable, isRotatable, isScaleable, isInertialEnable, bound, 120, 4096)
        {
        }

        public SingleDragRotateTest(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, Rect? bound, double scaleMinSize, double scaleMaxSize)
          : base(isDragable, isRotatable, isScaleable, isInertialEnable, bound, scaleMinSize, scaleMaxSize)
        {
            _processor = new ManipulationProcessor(this);
            _smoothor = new DSRSmoothor();
            _inertia = new DSRInertia();

            // Defaults accept one to twelve touches.
            MaxTouchCount = 12;
            MinTouchCount = 1;
        }

        protected override void InitManipulator()
        {
            base.InitManipulator();
            _processor.Init();
            _smoothor.Init();
            // Marks the manipulator active so frames are processed until inertia or release turns
            // it off.
            IsActive = true;
        }

        protected internal override void OnFrame(long frameID)
        {
            if (UIObj == null)
            {
                return;
            }
            int count = Manager.TouchIDs.Count;
            // A count above MaxTouchCount matches neither branch, so the object stays put and
            // IsActive is left unchanged.
            if (count >= MinTouchCount && count <= MaxTouchCount)
            {
                _processor.process();
                if (_processor.isValidFrame)
                {
                    _smoothor.smooth(_processor);
                    this.lastCenter = _processor.lastCenter;
                    // Scale is passed as a factor, so a velocity of 0 means no change and 0.05
                    // grows the object by five percent.
                    DragScaleRotate(_processor.lastCenter, _processor.translateVelocity, _processor.scaleVelocity + 1, _processor.angleVelocity, false);


                    // Recording each touch frame's velocities and touch count gives calculateFrame
                    // a motion to continue from after release.
                    _inertia.updateFrame(frameID, _processor.translateVelocity,
                        _processor.scaleVelocity, _processor.angleVelocity, count);
                }
            }
            else if (count == 0)
            {
                if (IsInertiaEnabled)
                {
                    // Each inertia frame is applied with the last touch pivot; the final argument
                    // marks the move as inertial.
                    _inertia.calculateFrame(frameID);
                    if (_inertia.isValidFrame)
                    {
                        DragScaleRotate(lastCenter, _inertia.translate,
                            1 + _inertia.scale, _inertia.rotate, true);

                    }
                    else
                    {
                        // Deactivates once inertia no longer produces a valid frame.
                        IsActive = false;
                    }
                }
                else
                {
                    // Without inertia, lifting every touch ends manipulation at once.
                    IsActive = false;
                }
            }
        }

    }
}
