/*
 * Recognises a flick: a group of fingers that lands together, moves, and lifts within a short
 * frame window. On touch-down it records the first-down frame, and, while the finger count is in
 * range and the fingers arrive within DownDurationInFrame, the bounding box of the touches. On
 * touch-up it stores the bounding box once per frame and marks the gesture ready when the last
 * finger lifts. OnFrame raises FlickEvent if the final box no longer contains the starting center
 * and the gesture fits within GestureDurationInFrame.
 */
namespace RALNOLIO.Multitouch
{
    using System;
    using System.Windows;
    using System.Windows.Input;





    /// <summary> 
    /// 餵入式手勢，確認一次單手指觸控最大和最小觸點個數，在手指抬離時判斷是否觸發事件
    /// 一個觸摸式手勢，有著系統默認的最大最小觸點數(手頭token數量)、消息監聽器(事件)
    /// </summary>
    public sealed class FlickGesture : EventGesture
    {
        /// <summary> 
        /// 是否從零觸點開始就在Flick的合法範圍中
        /// 在第一個手指按下的時候重置
        /// </summary>
        private bool IsDownProperly;

        /// <summary>
        /// 第一個觸點按下的幀
        /// </summary>
        private long FirstDownFrame;

        /// <summary>
        /// 從0觸點時到最近一次有觸點的幀數
        /// </summary>
        private long LastDownFrame;

        /// <summary>
        /// 最開始按下的矩形坐標
        /// 結束的時候和這個成員對比，根據兩個Rect的關係判斷是否移動超出承認限度
        /// </summary>
        private Rect InitialDownRect;

        private long LastUpFrame;

        /// <summary>
        /// 是否正在等待
        /// </summary>
        private bool IsReadyToFireEvent;

        /// <summary>
        /// 用於記錄一個Frame的矩形坐標
        /// </summary>
        private long LastFrameRectRecordFrame;


        /// <summary>
        /// 記錄最後一個Frame的矩形坐標
        /// 在最後一個觸點離開的幀的中間時刻判定是否發送事件
        /// </summary>
        private Rect LastFrameRect;

        /// <summary>
        /// Fingers down within DownDurationInFrame, the ones the flick is made of.
        /// </summary>
        private int DownTouchCount;
        /// <summary>
        /// 一次手勢的書面觸點個數開始的下限值。也就是這個值到那個值之間的才是合法值
        /// </summary>
        public int MinTouchCount
        {
            get;
            set;
        }
        /// <summary>
        /// 一次手勢的書面觸點個數開始的上限
        /// </summary>
        public int MaxTouchCount
        {
            get;
            set;
        }

        /// <summary>
        /// 一次手勢的觸點數達到最大值的持續時間。用於判斷手勢過程中的狀況來判斷手勢意圖
        /// </summary>
        public int DownDurationInFrame
        {
            get;
            set;
        }

        /// <summary>
        /// 一次手勢持續過程中允許達到最大觸點個數的時間
        /// </summary>
        public int GestureDurationInFrame
        {
            get;
            set;
        }
        /// <summary>
        /// 構造器
        /// </summary>
        public FlickGesture()
            : base(TouchEvent.FlickEvent)
        {
            // INVALIDFRAME marks that no frame has been recorded yet.
            FirstDownFrame = LastDownFrame = INVALIDFRAME;
            LastUpFrame = INVALIDFRAME;
            //初始化爲默認最小並不是0。因爲這個手勢的目的就是過濾掉觸點數爲的變化的情況
            MinTouchCount = 1;
            MaxTouchCount = 5;
            DownDurationInFrame = 4;
            GestureDurationInFrame = 15;
        }

        /// <summary>
        /// 單手觸控觸點按下幀方式處理
        /// </summary> 
        /// <param name="e">觸點事件源觸點數據</param>
        public override void TouchDownHandler(TouchEventArgs e)
        {

            IsReadyToFireEvent = false;
            int currentTouchNumber = Manager.TouchIDs.Count;

            // TouchIDs already includes the finger just pressed, so 1 means a new gesture starts.
            // The (0,0,1,1) box is only a placeholder until the range check below records the real
            // one.
            if (currentTouchNumber == 1) // 第一次down
            {
                //記錄狀態
                InitialDownRect = new Rect(0, 0, 1, 1);
                FirstDownFrame = e.FrameID;
                LastFrameRectRecordFrame = INVALIDFRAME;
            }

            //變量記錄
            LastDownFrame = e.FrameID;//是需要一幀一幀的更新 

            if (Manager.TouchIDs.Count >= MinTouchCount
                && Manager.TouchIDs.Count <= MaxTouchCount)
            {
                // Fingers must land within DownDurationInFrame frames of the first. With the
                // default of 4 and a first down at frame 100, a finger at frame 104 still updates
                // the start box and DownTouchCount. A finger at frame 105 does not, but it does
                // not cancel the gesture either.
                if (LastDownFrame - FirstDownFrame <= DownDurationInFrame)
                {
                    IsDownProperly = true;
                    InitialDownRect = CalMultiTouchRect();
                    DownTouchCount = Manager.TouchIDs.Count;
                }
            }
            else  // 超過最大值或最小值則拒絕這次手勢
            {
                // A count outside MinTouchCount..MaxTouchCount marks the gesture as not properly
                // started. A later in-range down within the DownDurationInFrame window sets it
                // again.
                IsDownProperly = false;
            }
        }

        /// <summary>
        /// 單手觸控觸點抬起幀方式處理
        /// </summary>
        /// <param name="e">觸點事件源觸點數據</param>
        public override void TouchUpHandler(TouchEventArgs e)
        {
            // Several fingers can lift in the same frame, so the box is taken only at the first up
            // of each frame.
            if (LastFrameRectRecordFrame < e.FrameID)
            {
                LastFrameRectRecordFrame = e.FrameID;
                LastFrameRect = CalMultiTouchRect();
            }

            int CurrentTouchNumber = Manager.TouchIDs.Count;

            // A count of 1 means the finger being lifted is the last one.
            if (CurrentTouchNumber != 1)
            {
                return;
            }

            LastUpFrame = e.FrameID;

            IsReadyToFireEvent = true;


        }

        /// <summary>
        /// 每幀必調用方式
        /// </summary>
        /// <param name="frameID">當前幀ID</param>
        protected internal override void OnFrame(long frameID)
        {
            if (!IsActive)
            {
                return;
            }

            if (IsDownProperly)
            {
                // The whole gesture must finish within GestureDurationInFrame frames of the first
                // down. With the default of 15 and a first down at frame 100, frames up to 114 can
                // fire.
                if (frameID - FirstDownFrame < GestureDurationInFrame)
                {
                    if (IsReadyToFireEvent)
                    {

                        Point InitialPoint = new Point(InitialDownRect.X + InitialDownRect.Width / 2,
                            InitialDownRect.Y + InitialDownRect.Height / 2);
                        Point LastPoint = new Point(LastFrameRect.X + LastFrameRect.Width / 2,
                            LastFrameRect.Y + LastFrameRect.Height / 2);

                        // The flick counts only if the starting center lies outside the final
                        // bounding box. A small drift that stays within the fingers' own extent
                        // raises nothing.
                        if (!LastFrameRect.Contains(InitialPoint))
                        {
                            // The event position is the final center, and its vector runs from the
                            // starting center to the final center.
                            RaiseGestureEvent(new FlickEventArgs(this.GestureEvent,
                                LastPoint.X, LastPoint.Y, new Vector(LastPoint.X - InitialPoint.X, LastPoint.Y - InitialPoint.Y), DownTouchCount));
                        }
                        // The flag is cleared whether or not the event fired, so one lift raises
                        // at most one event.
                        IsReadyToFireEvent = false;
                    }
                }
            }
        }


        private Rect CalMultiTouchRect()
        {
            double minX = 1000000; double minY = 1000000; double maxX = 0; double maxY = 0;
            for (int i = 0; i < Manager.TouchIDs.Count; i++)
            {
                BlobInfo blob = Manager.GetBlobInfo(Manager.TouchIDs[i]);
                if (blob != null)
                {
                    // These are integer divisions, so a width of 5 gives a half width of 2.
                    int halfBlobWidth = blob.Width / 2;
                    int halfBlobHeight = blob.Height / 2;

                    if (minX > blob.X - halfBlobWidth) { minX = blob.X - halfBlobWidth; }
                    if (minY > blob.Y - halfBlobHeight) { minY = blob.Y - halfBlobHeight; }
                    if (maxX < blob.X + halfBlobWidth) { maxX = blob.X + halfBlobWidth; }
                    if (maxY < blob.Y + halfBlobHeight) { maxY = blob.Y + halfBlobHeight; }


                }
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
