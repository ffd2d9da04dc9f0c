/*
 * Recognises three or more touches pressed one after another, each within DelayRecognizeFrameCount
 * frames of the previous press. It raises one event at the average position of all current touches
 * once no further touch has joined for that many frames. Each qualifying press replaces the
 * pending event, which restarts the wait.
 */
using System;
using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 多个触点同时按下
    /// </summary>
    public sealed class MultiDownGesture : EventGesture
    {
        GestureEventArgs evt;
        long lastDownFrame;
        /// <summary>
        /// True while every press since the first came within the delay of the press before it.
        /// Once false, it stays false until a lone first touch starts over.
        /// </summary>
        bool isSequential;
        long delayFrame;
        public MultiDownGesture()
            : base(TouchEvent.MultiDownEvent)
        {
            lastDownFrame = INVALIDFRAME;
        }
        /// <summary>
        /// 1-检测新触点的按下
        /// </summary>
        /// <param name="e"></param>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            switch (Manager.TouchIDs.Count)
            {
                case 1:
                    isSequential = true;
                    break;
                case 2:
                    isSequential = e.FrameID - lastDownFrame <= TouchOptions.DelayRecognizeFrameCount;
                    break;
                default:
                    //第三个以上的触点,再次判断是否闭合
                    isSequential = isSequential && ((e.FrameID - lastDownFrame) <= TouchOptions.DelayRecognizeFrameCount);
                    if (isSequential)
                    {
                        Point p = new Point(0, 0);
                        for (int i = 0; i < Manager.TouchIDs.Count; i++)
                        {
                            int id = Manager.TouchIDs[i];
                            BlobInfo bi = Manager.GetBlobInfo(id);
                            p.X += bi.X;
                            p.Y += bi.Y;

                        }
                        p.X /= Manager.TouchIDs.Count;
                        p.Y /= Manager.TouchIDs.Count;
                        evt = new GestureEventArgs(GestureEvent, p.X, p.Y);
                        AppendTouchBlobInfor(evt);
                    }
                    else
                    {
                        evt = null;
                    }
                    break;
            }

            // Updated on every press, so each gap is measured from the previous press, not from
            // the first.
            lastDownFrame = e.FrameID;


        }
        /// <summary>
        /// 2-检测一定帧数内的新触点
        /// </summary>
        /// <param name="frameID"></param>
        protected internal override void OnFrame(long frameID)
        {
            if (null != evt && frameID - evt.FrameID >= TouchOptions.DelayRecognizeFrameCount)
            {
                RaiseGestureEvent(evt);
                evt = null;
            }
        }
    }
}
