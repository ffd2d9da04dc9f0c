/*
 * Tracks a rotation made with two touches of which only one has moved from its start, raising a
 * state event each frame with the total turn and the turn since the last frame. The angle from
 * Atan2 jumps between PI and -PI, so OnFrame unwraps it against the last result while frames
 * arrive back to back. When a frame is skipped, it restarts from zero turn.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 旋转手势
    /// </summary>
    public sealed class RotateGesture : DurativeGesture
    {
        /// <summary>
        /// Frame of the last event; a gap larger than one frame starts a new rotation.
        /// </summary>
        long lastGestureFrame;
        double startAngle;
        double lastAngle;
        /// <summary>
        /// Raw Atan2 angle of the last event, used to detect a jump across the PI and -PI seam.
        /// </summary>
        double lastRangeAngle = 0;
        /// <summary>
        /// Unwrapped angle of the last event, free to grow past PI; totals are measured from
        /// startAngle.
        /// </summary>
        double lastRotateAngle;

        /// <summary>
        /// Latched per touch: set once the touch has moved beyond TimeSpanMove_DistThreshold from
        /// its start, and cleared when that touch is pressed.
        /// </summary>
        bool isMoving0, isMoving1;
        public RotateGesture()
            : base(TouchEvent.RotateEvent)
        {
            lastGestureFrame = INVALIDFRAME;
        }
        public override void TouchDownHandler(TouchEventArgs e)
        {
            switch (Manager.TouchIDs.Count)
            {
                case 1:
                    isMoving0 = false;
                    break;
                case 2:
                    isMoving1 = false;
                    break;

            }
            base.TouchDownHandler(e);
        }

        protected internal override void OnFrame(long frameID)
        {
            if (Manager.TouchIDs.Count == 2)
            {
                //获得并判断两个触点的位置和状态
                BlobInfo bi0 = Manager.GetBlobInfo(Manager.TouchIDs[0]);
                BlobInfo bi1 = Manager.GetBlobInfo(Manager.TouchIDs[1]);

                if (!isMoving0)
                    isMoving0 |= bi0.HasMovedFromStart(TouchOptions.TimeSpanMove_DistThreshold);
                if (!isMoving1)
                    isMoving1 |= bi1.HasMovedFromStart(TouchOptions.TimeSpanMove_DistThreshold);
                // Nothing happens while both touches or neither has moved, so a drag or pinch in
                // which both move is not treated as a rotation.
                if (isMoving0 == isMoving1)
                    return;

                bool clockWise = false;
                double newAngle = 0;

                // movePt is the centre of the touch that has not moved and fixedPt the centre of
                // the one that has. The angle therefore points from the still touch to the moving
                // one, and the event is placed at the still touch.
                Point movePt = isMoving0 ? bi1.Center : bi0.Center;
                Point fixedPt = isMoving0 ? bi0.Center : bi1.Center;

                double angle = Math.Atan2(fixedPt.Y - movePt.Y, fixedPt.X - movePt.X);

                //获得初次事件与上一次事件间的FrameID差
                //说明触点稳定，未乱动, 也不是1st传入
                if ((bi0.FrameID - lastGestureFrame) <= 1)
                {
                    //如果此时初始角度比范围角度大很多，判断为拐过PI至-PI阀值
                    if (angle - lastRangeAngle > Math.PI)
                    {
                        //逆时针
                        clockWise = false;
                    }
                    //如果比他小很多，判断拐过-PI至PI阀值
                    else if (angle - lastRangeAngle < -Math.PI)
                    {
                        //顺时针
                        clockWise = true;
                    }
                    else
                        clockWise = (angle > lastRangeAngle);

                    //判断如果顺时针
                    // Starts from the turn of angle nearest the last unwrapped angle, then unwraps
                    // across the -PI/PI seam so the angle stays continuous. For example, a raw 3.1
                    // followed by -3.1 is taken as clockwise and becomes about 3.18.
                    newAngle = angle + 2 * Math.PI * Math.Round((lastRotateAngle - angle) / (2 * Math.PI));
                    // With y growing downward, an increasing angle turns clockwise on screen. The
                    // loops make newAngle at least lastRotateAngle when clockwise and at most
                    // lastRotateAngle otherwise.
                    if (clockWise)
                    {
                        //判断若超出，增大，直到扭回范围内
                        while (newAngle < lastRotateAngle)
                            newAngle = newAngle + 2 * Math.PI;
                    }
                    else
                    {
                        //判断若超出，减小，直到扭回范围内
                        while (newAngle > lastRotateAngle)
                            newAngle = newAngle - 2 * Math.PI;
                    }
                }
                else//第一次传入
                {
                    // First frame of a rotation: the start is the current angle, so the total turn
                    // and the per-frame turn are both zero.
                    startAngle = angle;
                    newAngle = angle;
                    this.lastRotateAngle = angle;
                }
                // The last argument uses lastRotateAngle before it is updated below, which gives
                // this frame's change.
                RotateEventArgs evt = new RotateEventArgs(GestureEvent, movePt.X, movePt.Y, newAngle - startAngle, newAngle - this.lastRotateAngle);
                evt.IsClockWise = clockWise;
                AppendTouchBlobInfor(evt);
                RaiseStateEvent(evt);

                //存贮上一帧的事件号以方便判断是否连续
                lastGestureFrame = bi0.FrameID;
                this.lastRangeAngle = angle;
                this.lastRotateAngle = newAngle;
            }
            base.OnFrame(frameID);
        }
    }
}
