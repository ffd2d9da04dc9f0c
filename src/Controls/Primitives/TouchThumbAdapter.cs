/*
 * Adapts a TouchThumb to multitouch gestures. The constructor registers a drag gesture, and also
 * rotate and two-finger scale gestures when those are allowed. Each handler re-raises its gesture
 * as the thumb's own Started, Delta or Completed routed event, and sets the matching IsTouch flag
 * to true until the gesture reaches End. Scale is the only gesture whose values are computed here;
 * it uses a start distance and a previous scale that are kept across calls.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch.Controls.Primitives
{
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
        private double _startDist;
        private Int64 _latestTickMotionSpeed;

        /// <summary>
        /// Both rotation and scaling are enabled by default.
        /// </summary>
        public TouchThumbAdapter(TouchThumb elementAdapted)
            : this(elementAdapted, true, true)
        {

        }

        Point OriginPointOne = new Point(0, 0);
        Point OriginPointTwo = new Point(0, 0);
        bool _allowRotate = true;
        bool _allowScale = true;

        /// <summary>
        /// allowRotate and allowScale decide which gestures are registered, and this code reads
        /// them nowhere else.
        /// </summary>
        public TouchThumbAdapter(TouchThumb elementAdapted, bool allowRotate, bool allowScale)
            : base(elementAdapted)
        {
            _allowRotate = allowRotate;
            _allowScale = allowScale;
            // Dragging is registered regardless of the two flags.
            MultiTouch.EnableGesture(elementAdapted, new DragMoveGesture(), new DragHandler(OnDragMove));
            if (_allowRotate)
            {
                MultiTouch.EnableGesture(elementAdapted, new RotateGesture(), new RotateHandler(OnRotate));
            }
            if (_allowScale)
            {
                MultiTouch.EnableGesture(elementAdapted, new DualMoveGesture(), new GestureHandler(OnDualMove));
            }
        }

        /// <summary>
        /// The gesture's Begin, Progress and End as the thumb's Started, Delta and Completed.
        /// </summary>
        private static RoutedEvent StateEvent(GestureState state, RoutedEvent started, RoutedEvent delta, RoutedEvent completed)
        {
            // Any state other than Begin and End falls to the default branch and yields the delta
            // event.
            switch (state)
            {
                case GestureState.Begin: return started;
                case GestureState.End: return completed;
                default: return delta;
            }
        }

        private void OnDragMove(object sender, DragMoveEventArgs e)
        {
            // The flag is true through Begin and every later event, and turns false only on End.
            TouchElement.IsTouchDragging = e.GestureState != GestureState.End;
            // Coordinates and vectors pass through unchanged; only the routed event identity is
            // replaced.
            TouchElement.RaiseEvent(new DragMoveEventArgs(StateEvent(e.GestureState, TouchThumb.TouchDragStartedEvent,
                TouchThumb.TouchDragDeltaEvent, TouchThumb.TouchDragCompletedEvent), e.X, e.Y, e.TotalVector, e.DeltaVector));
        }

        private void OnRotate(object sender, RotateEventArgs e)
        {
            TouchElement.IsTouchRotating = e.GestureState != GestureState.End;
            TouchElement.RaiseEvent(new RotateEventArgs(StateEvent(e.GestureState, TouchThumb.TouchRotateStartedEvent,
                TouchThumb.TouchRotateDeltaEvent, TouchThumb.TouchRotateCompletedEvent), e.X, e.Y, e.TotalAngle, e.DeltaAngle));
        }

        /// <summary>
        /// The scale is the fingers' distance over their distance at Begin; its delta is the
        /// change since the event before.
        /// </summary>
        private void OnDualMove(object sender, GestureEventArgs e)
        {
            // Begin resets the baseline, so the delta on the first event equals the scale itself,
            // which is 1 at that point.
            if (e.GestureState == GestureState.Begin)
            {
                _startDist = e.TouchDist;
                _latestScale = 1;
            }
            // Example: Begin at distance 100, then 150, then 120 gives scales 1, 1.5 and 1.2, with
            // deltas 1, 1.5 and 0.8.
            _newScale = e.TouchDist / _startDist;
            TouchElement.IsTouchScaling = e.GestureState != GestureState.End;
            TouchElement.RaiseEvent(new ZoomEventArgs(StateEvent(e.GestureState, TouchThumb.TouchScaleStartedEvent,
                TouchThumb.TouchScaleDeltaEvent, TouchThumb.TouchScaleCompletedEvent), e.X, e.Y, _newScale, _newScale / _latestScale));
            // The scale is stored after the event is raised, so the next delta is relative to this
            // event.
            _latestScale = _newScale;
        }

    }
}
