/*
 * Detects a flick made by touches that land together and lift together. On each down, it checks
 * whether the touch arrived within DelayRecognizeFrameCount frames of the previous one, and it
 * keeps a running average point and the timer value. Ups are tracked the same way. On an up made
 * while one touch is tracked, the vector between the average down and up points and the elapsed
 * time must fall within the limits, and a flick arg is then stored. OnFrame raises the stored arg
 * on the next frame and clears it.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 快速滑动手势
    /// </summary>
    public class TempFlickGesture : DurativeGesture
    {
        /// <summary>
        /// Holds the pending flick, which TouchUpHandler sets and OnFrame raises and clears.
        /// </summary>
        FlickEventArgs evt;

        /// <summary>
        /// sequential down info.
        /// </summary>
        long lastDownFrame = INVALIDFRAME;
        /// <summary>
        /// Holds the timer value at the latest down in the sequence, so elapsed time is measured
        /// from the last down rather than the first.
        /// </summary>
        Int64 lastDownTime = 0;
        Boolean isSequentialDown = false;
        Int32 sequentialDownCount = 0;
        /// <summary>
        /// Holds the running average of the down points in the current sequence.
        /// </summary>
        Point sequentialDownPt;

        /// <summary>
        /// sequential touch up info.
        /// </summary>
        long lastUpFrame = INVALIDFRAME;
        Int64 lastUpTime = 0;
        Boolean isSequentialUp = false;
        Int32 sequentialUpCount = 0;
        /// <summary>
        /// Holds the running average of the up points in the current sequence.
        /// </summary>
        Point sequentialUpPt;
        /// <summary>
        /// Stays true until the first up after a new first touch; that first up skips the frame-gap
        /// check.
        /// </summary>
        Boolean firstTouchUp = true;

        /// <summary>
        /// 获得/设置FLICK最小时间限制，默认0毫秒。
        /// </summary>
        public Int64 MinTimeThreshold { get; set; }

        /// <summary>
        /// 获得/设置FLICK最大时间限制，默认10秒。
        /// </summary>
        public Int64 MaxTimeThreshold { get; set; }

        /// <summary>
        /// 获得/设置FLICK最小移动距离，默认100像素。
        /// </summary>
        public Int64 MinDistThreshold { get; set; }

        /// <summary>
        /// 获得/设置FLICK最大移动距离，默认10000像素。
        /// </summary>
        public Int64 MaxDistThreshold { get; set; }

        /// <summary>
        /// Flick
        /// </summary>
        public Int64 DelayRecognizeFrameCount { get; set; }

        /// <summary>
        /// 创建快速滑动手势实例
        /// </summary>
        public TempFlickGesture()
            : base(TouchEvent.FlickEvent)
        {
            InitDefaultParams();
        }

        /// <summary>
        /// 初始化一些参数默认值
        /// </summary>
        void InitDefaultParams()
        {
            // Defaults: the time must be above 0 and below 10000 timer units, and the distance
            // above 100 and below 10000. MaxDistThreshold is derived from MinDistThreshold only
            // here, so changing MinDistThreshold later leaves MaxDistThreshold as it is.
            MinTimeThreshold = 0;
            MaxTimeThreshold = 10 * 1000;
            MinDistThreshold = 100;
            MaxDistThreshold = MinDistThreshold * 100;
            DelayRecognizeFrameCount = TouchOptions.DelayRecognizeFrameCount;
        }

        public override void TouchDownHandler(TouchEventArgs e)
        {
            int count = Manager.TouchIDs.Count;
            // A lone touch starts a new sequence: the counters reset and the average starts at
            // this point.
            if (count == 1)
            {
                sequentialDownCount = 0;
                sequentialUpCount = 0;
                firstTouchUp = true;
                isSequentialDown = true;
                sequentialDownPt = new Point(e.X, e.Y);
            }
            else
            {
                // A later touch stays in the sequence only if it lands within the delay frames of
                // the previous down. Once the sequence breaks, it stays broken until a new first
                // touch.
                isSequentialDown = isSequentialDown
                    && (e.FrameID - lastDownFrame <= this.DelayRecognizeFrameCount);
            }

            lastDownFrame = e.FrameID;
            if (isSequentialDown)
            {
                sequentialDownCount++;
                // The average is updated as a running mean; for example, (0,0) and then (100,0)
                // give (50,0) with a count of 2.
                if (sequentialDownCount > 1)
                    CalAverageCenterPoint(ref this.sequentialDownPt, new Point(e.X, e.Y), this.sequentialDownCount);

                lastDownTime = TouchUtil.GetTimer();
            }
        }

        public override void TouchUpHandler(TouchEventArgs e)
        {
            // When the tracked count equals the number of sequential downs, this up restarts the
            // up average at its own point. For example, with two fingers down together, the first
            // up arrives while 2 touches are tracked.
            if (sequentialDownCount == Manager.TouchIDs.Count)
            {
                isSequentialUp = true;
                sequentialUpPt = new Point(e.X, e.Y);
            }

            if (isSequentialUp)
            {
                if (firstTouchUp == false)
                {
                    isSequentialUp = isSequentialUp
                        && (e.FrameID - lastUpFrame <= this.DelayRecognizeFrameCount);
                    // This release is the (sequentialUpCount + 1)th of the sequence.
                    CalAverageCenterPoint(ref this.sequentialUpPt, new Point(e.X, e.Y), this.sequentialUpCount + 1);
                }
                sequentialUpCount++;
            }

            lastUpTime = TouchUtil.GetTimer();
            // An up made while one touch is tracked is taken as the last touch of the gesture.
            if (Manager.TouchIDs.Count == 1)
            {
                Vector pointVector = Point.Subtract(sequentialUpPt, sequentialDownPt);
                // The time is in timer units. With the default minimum of 0, a zero time fails the
                // strict check, so the division below never divides by zero.
                Int64 time = lastUpTime - lastDownTime;
                // Both the distance and the time are checked. Velocity is distance over elapsed
                // timer units. For example, 200 px right over 100 units gives (2, 0).
                if (IsFlickDistOK(pointVector) && IsFlickTimeOK(time))
                {
                    // FlickTouchCount is the number of ups counted in the sequence.
                    evt = new FlickEventArgs(GestureEvent, sequentialUpPt.X, sequentialUpPt.Y,
                        new Vector(pointVector.X / time, pointVector.Y / time), this.sequentialUpCount);
                }
            }

            firstTouchUp = false;
            lastUpFrame = e.FrameID;
        }

        protected internal override void OnFrame(long frameID)
        {
            if (evt != null)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
       
        /// <summary>
        /// 是否FLICK时间范围
        /// </summary>
        /// <param name="totalTime"></param>
        /// <returns></returns>
        Boolean IsFlickTimeOK(Int64 totalTime)
        {
            // Both time bounds are exclusive.
            return totalTime > MinTimeThreshold && totalTime < MaxTimeThreshold;
        }

        /// <summary>
        /// 是否FLICK距离范围
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        Boolean IsFlickDistOK(Vector vector)
        {
            Double dist = vector.Length;
            // Both distance bounds are exclusive, and the distance is the length of the vector
            // between the two average points.
            return dist > MinDistThreshold && dist < MaxDistThreshold;
        }

        /// <summary>
        /// Computes an incremental mean: the old centre times (n - 1), plus the new point, divided
        /// by n. For example, a centre of (50,0) over 2 points plus (200,30) with n = 3 gives
        /// (100,10).
        /// </summary>
        void CalAverageCenterPoint(ref Point lastCenter, Point newPoint, Int32 newCount)
        {
            lastCenter.X *= newCount - 1;
            lastCenter.Y *= newCount - 1;
            lastCenter.X += newPoint.X;
            lastCenter.Y += newPoint.Y;
            lastCenter.X /= newCount;
            lastCenter.Y /= newCount;
        }
    }
}
