/*
 * Smooths a drag-scale-rotate processor's per-frame velocities with three Smoothor instances, one
 * each for X translation, Y translation and angle. smooth feeds the processor's raw values in and
 * writes the smoothed values back onto the same processor. Init resets all three to 0, so a new
 * gesture does not carry over old values.
 */
using RALNOLIO.Multitouch.Utility;

namespace RALNOLIO.Multitouch
{
    internal class DRSmoothor
    {
        private Smoothor _translateXSmoother;
        private Smoothor _translateYSmoother;
        private Smoothor _rotateSmoother;
        /// <summary>
        /// Reports the X smoother's current value, which smooth writes back after each call.
        /// </summary>
        public double smoothTranslatex
        {
            get
            {
                return _translateXSmoother.currValue;
            }
        }
        public double smoothTranslatey
        {
            get
            {
                return _translateYSmoother.currValue;
            }
        }

        public double smoothRotate
        {
            get
            {
                return _rotateSmoother.currValue;
            }
        }

        public DRSmoothor()
        {
            _translateXSmoother = new Smoothor();
            _translateYSmoother = new Smoothor();
            _rotateSmoother = new Smoothor();
        }

        public void Init()
        {
            _translateXSmoother.init(0);
            _translateYSmoother.init(0);
            _rotateSmoother.init(0);
        }

        public void smooth(IDragScaleRotate processor)
        {
            // Vector is a struct, so vect is a copy of the processor's translate velocity and is
            // written back whole.
            System.Windows.Vector vect = processor.translateVelocity;
            _translateXSmoother.smooth(vect.X);
            _translateYSmoother.smooth(vect.Y);
            _rotateSmoother.smooth(processor.angleVelocity);

            vect.X = smoothTranslatex;
            vect.Y = smoothTranslatey;
            processor.translateVelocity = vect;
            processor.angleVelocity = smoothRotate;
        }
    }
}
