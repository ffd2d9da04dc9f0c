/*
 * Buffers the velocities of recent touched frames and turns them into an inertia motion once the
 * touches are gone. updateFrame runs on each manipulated frame and keeps at most five InertiaInfo
 * samples, reusing the oldest one. calculateFrame runs on touch-free frames: its first call
 * derives a start velocity from the buffer and clears it, and later calls damp that velocity until
 * every component falls under its threshold. Init marks the manipulation as a single drag until a
 * frame with more than one touch arrives, and that flag decides how the start velocity is chosen.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;


namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// One frame's velocity sample, together with its touch count.
    /// </summary>
    class InertiaInfo
    {
        public Int64 frameID;
        public Int32 touchCount;
        public Vector translate;
        public double scale;
        public double rotate;

        public InertiaInfo(Int64 frame, Vector t, double s, double r, Int32 c)
        {
            frameID = frame;
            translate = t;
            scale = s;
            rotate = r;
            touchCount = c;
        }

        public override string ToString()
        {
            return "touchCount=" + touchCount + " ;  translate=" + translate.ToString() + " ;  scale=" + scale + " ;  rotate=" + rotate;
        }
    }

    class DSRInertia
    {
        /// <summary>
        /// Per-frame magnitudes under which motion counts as stopped; all four components must be
        /// under their thresholds to stop.
        /// </summary>
        private static double INVALID_TRANSLATE_THRESHOLD = 1;
        private static double INVALID_ROTATE_THRESHOLD = 0.01;
        private static double INVALID_SCALE_THRESHOLD = 0.01;
        /// <summary>
        /// The buffer holds at most this many samples.
        /// </summary>
        private static int MAX_CAPACITY = 5;
        #region Members

        private Collection<InertiaInfo> _inertiaInfors;
        /// <summary>
        /// Starts far below any frame ID, so calculateFrame does nothing until a touched frame has
        /// been recorded.
        /// </summary>
        private double _lastInertiaFrame = -1000;
        private bool _isValidFrame;
        private Vector _translate;
        private double _rotate;
        private double _scale;
        private double _frameInterval = 5;
        private long _ignoreLatest = 1;
        // translate, rotate and scale's damping
        public double TranslateDamping { get; set; }
        public double ScaleDamping { get; set; }
        public double RotateDamping { get; set; }

        private bool _isValidInertia;
        private bool _isSingleDrag;
        #endregion

        #region Properties

        public bool isValidFrame
        {
            get { return _isValidFrame; }
        }

        public Collection<InertiaInfo> InertiaInfors
        {
            get { return _inertiaInfors; }
        }

        public Vector translate
        {
            get { return _translate; }
            internal set { _translate = value; }
        }

        public double rotate
        {
            get { return _rotate; }
        }

        public double scale
        {
            get { return _scale; }
        }

        #endregion

        #region Public Methods

        public DSRInertia()
        {
            // Each damping keeps 90% per frame; for example, a translate velocity of 20 becomes
            // 18, then 16.2, and drops under 1 after 29 frames.
            TranslateDamping = 0.9;
            ScaleDamping = 0.9;
            RotateDamping = 0.9;
            _inertiaInfors = new Collection<InertiaInfo>();
            _isValidFrame = false;
            _isValidInertia = false;
            _isSingleDrag = false;
        }

        public void Init()
        {
            // Init assumes a single drag; a later updateFrame with more than one touch clears this
            // for the rest of the manipulation.
            _isSingleDrag = true;
        }

        public void updateFrame(Int64 frameID, Vector translate, double scale, double rotate, Int32 touchCount)
        {
            if (touchCount > 1)
            {
                _isSingleDrag = false;
            }
            if (_inertiaInfors.Count == 0)
            {
                _inertiaInfors.Add(new InertiaInfo(frameID, translate, scale, rotate, touchCount));
                _isValidFrame = true;
                _lastInertiaFrame = frameID;
            }
            else
            {
                InertiaInfo bufferInfo = null;
                // reuse the oldest entry once the buffer is full
                if (_inertiaInfors.Count == MAX_CAPACITY)
                {
                    // The oldest sample is removed, refilled and appended again, which keeps the
                    // count at MAX_CAPACITY.
                    bufferInfo = _inertiaInfors[0];

                    _inertiaInfors.RemoveAt(0);
                    bufferInfo.frameID = frameID;
                    bufferInfo.touchCount = touchCount;
                    bufferInfo.translate.X = translate.X;
                    bufferInfo.translate.Y = translate.Y;
                    bufferInfo.scale = scale;
                    bufferInfo.rotate = rotate;
                }
                if (bufferInfo == null)
                {
                    bufferInfo = new InertiaInfo(frameID, translate, scale, rotate, touchCount);
                }
                _inertiaInfors.Add(bufferInfo);
                _isValidFrame = true;
                _lastInertiaFrame = frameID;
            }
            // A new touched frame cancels any inertia left over from before.
            _isValidInertia = false;
        }

        public void calculateFrame(Int64 frameID)
        {
            _isValidFrame = false;
            // Inertia goes on only if the last recorded frame is at most 4 frames old; for
            // example, last frame 100 allows frame 104 but not frame 105.
            if (_lastInertiaFrame < frameID - 4)
            {
                return;
            }
            // On the first touch-free call the buffer still holds samples, so the start velocity
            // is derived from them and the buffer is cleared; later calls take the damping branch.
            if (_inertiaInfors.Count > 0)
            {
                int i;
                int n = _inertiaInfors.Count;
                _translate.X = _translate.Y = 0.0;
                _rotate = 0.0;
                _scale = 0.0;
                InertiaInfo curr = _inertiaInfors[n - 1];

                // calculate the speed of next frame
                if (_isSingleDrag)
                {
                    // A single drag continues with its fastest buffered movement.
                    _translate = getEnhancedTranslateInertia();
                }
                else
                {
                    // Multi-touch uses the smallest translate sample and averages rotation and
                    // scale; with only one sample everything stays 0, yet the frame is still
                    // marked valid.
                    if (n > 1)
                    {
                        double min = 1000000;
                        // Looks back up to 10 samples, which with a capacity of 5 covers the whole
                        // buffer.
                        int startIdx = n - 10 >= 0 ? n - 10 : 0;
                        int numOfFrame = n - startIdx;
                        for (i = startIdx; i < n; i++)
                        {
                            if (_inertiaInfors[i].translate.Length < min)
                            {
                                min = _inertiaInfors[i].translate.Length;
                                _translate = _inertiaInfors[i].translate;
                            }
                            _rotate += _inertiaInfors[i].rotate;
                            _scale += _inertiaInfors[i].scale;
                        }
                        // Example: rotate samples of 0.02, 0.04 and 0.03 average to 0.03.
                        _rotate /= numOfFrame;
                        _scale /= numOfFrame;
                    }
                }

                _isValidFrame = true;
                _isValidInertia = true;
                _inertiaInfors.Clear();
            }
            else if (_isValidInertia)
            {
                _isValidFrame = true;
                _translate.X *= TranslateDamping;
                _translate.Y *= TranslateDamping;
                _scale *= ScaleDamping;
                _rotate *= RotateDamping;

                // decide to quit animation
                if (Math.Abs(_translate.X) < INVALID_TRANSLATE_THRESHOLD
                    && Math.Abs(_translate.Y) < INVALID_TRANSLATE_THRESHOLD
                    && Math.Abs(_scale) < INVALID_SCALE_THRESHOLD
                    && Math.Abs(_rotate) < INVALID_ROTATE_THRESHOLD)
                {
                    // Every component is small, so inertia ends and the caller deactivates.
                    _isValidFrame = false;
                }
            }

            // Updated on every call that passes the age check, so consecutive touch-free frames
            // keep the inertia going.
            _lastInertiaFrame = frameID;
        }
        #endregion
        #region Private Methods

        private Vector getEnhancedTranslateInertia()
        {
            int frameCount = _inertiaInfors.Count;
            double maxVector = 0.0;
            // Defaults to the newest sample, which is what is returned if every length is zero.
            int maxIndex = frameCount - 1;
            InertiaInfo tmpInfo = null;

            // find the greatest translate throughout the duration
            for (int i = frameCount - 1; i >= 0; i--)
            {
                tmpInfo = _inertiaInfors[i];
                double currVector = tmpInfo.translate.Length;
                // The scan runs from newest to oldest with a strict comparison, so among equal
                // lengths the newest wins.
                if (maxVector < currVector)
                {
                    maxVector = currVector;
                    maxIndex = i;
                }
            }

            return _inertiaInfors[maxIndex].translate;
        }

        private void traceAllInertias()
        {
            if (_inertiaInfors.Count > 0)
            {
                int count = _inertiaInfors.Count;
                for (int i = 0; i < count; i++)
                {
                    InertiaInfo tmpInfo = _inertiaInfors[i];
                }
            }
        }

        #endregion
    }
}
