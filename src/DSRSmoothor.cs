/*
 * Holds one Smoothor filter for each manipulation channel (translate X, translate Y, scale and
 * rotation) and applies them in place to the velocities of an IDragScaleRotate processor. Init
 * resets every filter to 0 before a manipulation starts. smooth feeds each raw velocity into its
 * filter and then writes each filter's current value back onto the processor.
 */
using System.Windows;

namespace RALNOLIO.Multitouch
{
    public class DSRSmoothor
    {
        #region Members

        Smoothor _translateXSmoother;
        Smoothor _translateYSmoother;
        Smoothor _scaleSmoother;
        Smoothor _rotateSmoother;

        #endregion

        #region Properties

        public double smoothTranslatex
        {
            get { return _translateXSmoother.currValue; }
        }

        public double smoothTranslatey
        {
            get { return _translateYSmoother.currValue; }
        }

        public double smoothScale
        {
            get { return _scaleSmoother.currValue; }
        }

        public double smoothRotate
        {
            get { return _rotateSmoother.currValue; }
        }

        #endregion

        #region Public Methods

        public DSRSmoothor()
        {
            _translateXSmoother = new Smoothor();
            _translateYSmoother = new Smoothor();
            _scaleSmoother = new Smoothor();
            _rotateSmoother = new Smoothor();
        }

        public void Init()
        {
            // Every channel, scale included, starts from 0 because scale is handled as a velocity
            // around zero; the caller adds 1 to turn it into a factor.
            _translateXSmoother.init(0);
            _translateYSmoother.init(0);
            _scaleSmoother.init(0);
            _rotateSmoother.init(0);
        }

        /// <summary>
        /// Runs the raw velocities through the filters and writes the smoothed translate, scale and
        /// angle velocities back onto the processor.
        /// </summary>
        public void smooth(IDragScaleRotate processor)
        {
            // Vector is a struct, so this is a copy; the smoothed components are written into it
            // and the whole vector is assigned back, since changing only the copy would leave the
            // processor untouched.
            Vector translate = processor.translateVelocity;

            // Each filter is advanced first, so the properties read below return the newly
            // smoothed currValue.
            _translateXSmoother.smooth(translate.X);
            _translateYSmoother.smooth(translate.Y);
            _scaleSmoother.smooth(processor.scaleVelocity);
            _rotateSmoother.smooth(processor.angleVelocity);
            translate.X = smoothTranslatex;
            translate.Y = smoothTranslatey;
            processor.translateVelocity = translate;
            processor.scaleVelocity = smoothScale;
            processor.angleVelocity = smoothRotate;
        }
        #endregion
    }
}
