/*
 * Turns successive frames of touch blobs into per-frame translation, scale and rotation amounts.
 * process() pairs each current blob with the clone saved for the same ID on the previous frame and
 * hands both lists to the subclass's Calculate. It then saves clones of the current blobs for the
 * next frame. Calculate implementations call CalculateSingleManipulation or
 * CalculateDualManipulation, which write the velocities, lastCenter and isValidFrame. Init clears
 * the saved frame, so the next frame has nothing to compare against.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 動量分析器基類。
    /// </summary>
    public abstract class DSRProcessor : Processor, IDragScaleRotate
    {
        #region === 角度常數 ===
        /// <summary>
        /// This is 30 degrees in radians. A two-point pair whose line turns more than this in one
        /// frame is discarded.
        /// </summary>
        private static double ANGLE_THRESHOLD = Math.PI * 1.0 / 6.0;
        #endregion === 角度常數 ===

        #region === 尺度常數(暫時無用)
        private static double MIN_SCALE_THRESHOLD = -0.5;
        private static double MAX_SCALE_THRESHOLD = 1;
        #endregion === 尺度常數 ===

        /// <summary>
        /// 存儲觸控點上一數據幀替身的數組。
        /// </summary>
        protected BlobInfo[] _lastBlobs;

        /// <summary>
        /// 位移量值內部變量。
        /// </summary>
        protected Vector _translateVelocity;
        /// <summary>
        /// 幀是否有效。
        /// </summary>
        public bool isValidFrame { get; protected set; }
        /// <summary>
        /// 旋轉量。
        /// </summary>
        public double angleVelocity 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// 伸縮量。
        /// </summary>
        public double scaleVelocity 
        { 
            get; 
            set;
        }
        /// <summary>
        /// 位移量。
        /// </summary>
        public Vector translateVelocity
        {
            get
            {
                return _translateVelocity;
            }
            set
            {
                _translateVelocity = value;
            }
        }
        /// <summary>
        /// 最新操作中心。
        /// </summary>
        public Point? lastCenter { get; protected set;  }
        /// <summary>
        /// 操作中心是否需要平滑。暫時被棄用。
        /// </summary>
        public bool smoothData { get; protected set;  }

        /// <summary>
        /// 初始化各個相關動量。
        /// </summary>
        /// <param name="ges"></param>
        public DSRProcessor(BaseGesture ges): base(ges)
        {
            _translateVelocity = new Vector();
            // The array is indexed by blob ID, so every ID must lie in 0..32. A larger ID makes
            // process throw IndexOutOfRangeException.
            _lastBlobs= new BlobInfo[33];
        }
        /// <summary>
        /// 當數據幀沒有改變時的初始化。初始化一些運行數值。
        /// </summary>
        public override void Init()
        {
            base.Init();
            lastCenter = null; // 初始化為null，以便判斷是否是第一幀
            for (int i = 0; i < _lastBlobs.Length; i++)
            {
                _lastBlobs[i] = null;
            }
        }
        /// <summary>
        /// 處理當前幀的根本方法。處理得到的變化值由各個動量描述。
        /// </summary>
        public void process()
        {
            // Each call starts from zero amounts and an invalid frame. These change only if
            // Calculate accepts the frame.
            isValidFrame = false;
            angleVelocity = scaleVelocity = 0;
            _translateVelocity.X = _translateVelocity.Y = 0;
            Collection<BlobInfo> blobs = Gesture.Manager.Blobs;
            int blobNum = blobs.Count();

            int i;
            BlobInfo blob;

            if (_lastBlobs.Count() > 0)
            {
                Collection<BlobInfo> currValidBlobs = new Collection<BlobInfo>(); // 當前數據幀中有效替身
                for (i = 0; i < blobNum; i++)
                {
                    blob = blobs[i];
                    // Only blobs that also existed on the previous frame take part. A finger that
                    // has just landed is first compared on the following frame.
                    if (_lastBlobs[blob.ID] != null)
                    {
                        currValidBlobs.Add(blob);
                    }
                }
                int callLen = currValidBlobs.Count();     // 有效替身數
                if (callLen > 0)
                {
                    Collection<BlobInfo> lastValidBlobs = new Collection<BlobInfo>();
                    for (i = 0; i < callLen; i++)
                    {
                        blob = currValidBlobs[i];
                        if (_lastBlobs[blob.ID] != null)
                        {
                            lastValidBlobs.Add(_lastBlobs[blob.ID]);
                        }
                    }
                    // Both lists follow the order of Manager.Blobs, so index i in each refers to
                    // the same touch ID. Example: saved IDs 2 and 5 with current IDs 2, 5 and 7
                    // give currValid [2,5] and lastValid [saved 2, saved 5], with len 2.
                    Calculate(lastValidBlobs, currValidBlobs, callLen);
                }
            }

            // 對blobList進行副本
            for (i = 0; i < blobNum; i++)
            {
                blob = blobs[i];
                // Clones are stored so that the saved frame keeps the positions as they were at
                // this point.
                _lastBlobs[blob.ID] = blob.Clone();
            }

            // 刪除無效的blob
            for (i = 0; i < _lastBlobs.Count(); i++)
            {
                // Slots whose index is no longer among the live TouchIDs are cleared. This stops
                // an ID reused after a lift from being paired with an old position.
                if (Gesture.Manager.TouchIDs.IndexOf(i) < 0)
                {
                    _lastBlobs[i] = null;
                }
            }
        }
        /// <summary>
        /// 計算動量數值。
        /// </summary>
        /// <param name="lastValidBlobs">上一幀中所有可用的數據集</param>
        /// <param name="currValidBlobs">這一幀中所有可用的數據集</param>
        /// <param name="len">數據集個數</param>
        protected virtual void Calculate(Collection<BlobInfo> lastValidBlobs, Collection<BlobInfo> currValidBlobs, int len)
        {
        }
        /// <summary>
        /// 計算單點觸控數值。
        /// </summary>
        /// <param name="ct">當前幀中，該操作作用的中心點。</param>
        /// <param name="lastCt">上一幀中，該操作作用的中心點。</param>
        protected void CalculateSingleManipulation(Point ct, Point lastCt)
        {
            _translateVelocity.X = ct.X - lastCt.X;
            _translateVelocity.Y = ct.Y - lastCt.Y;
            lastCenter = ct;
            isValidFrame = true;
        }
        /// <summary>
        /// 計算多點觸控數值。
        /// </summary>
        /// <param name="pt0">這一個數據幀的第一個點。</param>
        /// <param name="lastPt0">上一個數據幀的第一個點。</param>
        /// <param name="pt1">這一個數據幀的第二個點。</param>
        /// <param name="lastPt1">上一個數據幀的第二個點。</param>
        protected void CalculateDualManipulation(Point pt0, Point lastPt0,
                                                  Point pt1, Point lastPt1)
        {
            // Both vectors point from point 1 to point 0, with components written as (dy, dx).
            // Swapping the components mirrors both vectors in the same way, so the size of the
            // angle between them is unchanged.
            Vector currVector = new Vector(pt0.Y - pt1.Y, pt0.X - pt1.X);
            Vector lastVector = new Vector(lastPt0.Y - lastPt1.Y,
                                               lastPt0.X - lastPt1.X);
            double resultAngle = TouchUtil.RadianBetween(currVector, lastVector);
            double resultAngle2 = Math.PI - resultAngle;
            double resultAngleMin = Math.Min(resultAngle, resultAngle2);
            // The finger pair is unordered, so the line may appear flipped; resultAngleMin is the
            // turn once that is allowed for. Above 30 degrees the method returns, leaving the
            // frame invalid and nothing written.
            if (resultAngleMin > ANGLE_THRESHOLD)
            {
                return;
            }

            // When the flipped reading is the closer one, the previous points are swapped. Each
            // current point is then paired with its nearer old point before centers and distances
            // are taken.
            if (resultAngle > resultAngle2)
            {
                Point temp = lastPt0;
                lastPt0 = lastPt1;
                lastPt1 = temp;
            }

            Point ct = TouchUtil.Interpolate(pt0, pt1, 0.5);
            Point lastCt = TouchUtil.Interpolate(lastPt0, lastPt1, 0.5);

            _translateVelocity.X = ct.X - lastCt.X;
            _translateVelocity.Y = ct.Y - lastCt.Y;

            // 比例關係
            double lastDist;
            double dist;

            Vector deltaUpdate = Point.Subtract(lastPt0, lastPt1);
            lastDist = deltaUpdate.Length;
            dist = Point.Subtract(pt0, pt1).Length;

            // This is the relative change in finger distance: 100 to 110 gives 0.1, and 100 to 90
            // gives -0.1. A previous distance of 0 yields an infinite or NaN value.
            scaleVelocity = dist / lastDist - 1;

            // 角度關係
            double initialAngle = Math.Atan2(pt0.Y - ct.Y, pt0.X - ct.X);
            double updateAngle = Math.Atan2(lastPt0.Y - lastCt.Y,
                                            lastPt0.X - lastCt.X);
            bool isAdd = false;
            // A difference beyond plus or minus PI crosses the atan2 seam. Example: moving from
            // -3.0 to 3.0 gives a raw difference of 6.0, but the point turned by about -0.28, so
            // the sign is taken as negative.
            if ((initialAngle - updateAngle) > Math.PI)
                isAdd = false;
            else if ((initialAngle - updateAngle) < -Math.PI)
                isAdd = true;
            else
                isAdd = initialAngle > updateAngle;

            // The size of the turn comes from the line-angle measurement above; only its sign
            // comes from the atan2 comparison.
            angleVelocity = isAdd ?
                resultAngleMin : -resultAngleMin;

            lastCenter = ct;
            isValidFrame = true;
        }
    }
}
