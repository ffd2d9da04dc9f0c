using System;
using System.Windows;

namespace RALNOLIO.Multitouch.Controls.Primitives
{
    /// <summary>
    /// Adapts a TouchThumb. Rotation and scaling are allowed unless the three-argument constructor
    /// turns them off.
    /// </summary>
    internal class TouchThumbAdapter : TouchUIElementAdapter<TouchThumb>
    {
        private double _latestAngle;
        private double _latestScale;
        private double _latestOffsetX;
        private double _latestOffsetY;
        private double _newAngle;
        private double _newScale;
        private double _newOffsetX;
        private double _newOffsetY;
        private double _motionSpeed;
        private Int64 _lastetTickMotionSpeed;

        public TouchThumbAdapter(TouchThumb elementAdapted)
            : this(elementAdapted, true, true)
        {

        }

        Point OriginPointOne = new Point(0, 0);
        Point OriginPointTwo = new Point(0, 0);
        bool _allowRotate = true;
        bool _allowScale = true;

        public TouchThumbAdapter(TouchThumb elementAdapted, bool allowRotate, bool allowScale)
            : base(elementAdapted)
        {
            _allowRotate = allowRotate;
            _allowScale = allowScale;
        }

    }
}
