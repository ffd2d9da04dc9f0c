/*
 * Keeps a fixed table of per-ID touch blobs. Each blob holds a current sample and a waiting queue
 * of later samples. InitRawBlobBuffer fills the table, QueueRawTouch appends samples, and
 * ShiftRawTouch moves the oldest queued sample into the current one. The static checks decide
 * which samples get queued: each action must follow the previous one in a down/move/up order, and
 * a move must travel at least a set distance.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;

namespace RALNOLIO.Multitouch.Client
{
    /// <summary>
    /// One touch sample: the action code, which is TouchDown, TouchMove or TouchUp, plus position
    /// and size.
    /// </summary>
    struct RawBlobStruct
    {
        public int action;
        public int x;
        public int y;
        public int w;
        public int h;
    }

    class RawBlob
    {
        public const int TouchDown = 0;
        public const int TouchMove = 1;
        public const int TouchUp = 2;
        public int id;
        public RawBlobStruct body;
        public bool isNewAction = false;
        /// <summary>
        /// lastAction starts as TouchUp, so CheckInputBlob accepts only a TouchDown as the first
        /// action for an ID.
        /// </summary>
        public int lastAction = RawBlob.TouchUp;

        /// <summary>
        /// Holds samples that were accepted but not yet shifted into body, oldest first.
        /// </summary>
        Collection<RawBlobStruct> waitingList;
        /// <summary>
        /// This static table is shared by all code in the assembly and stays null until
        /// InitRawBlobBuffer runs.
        /// </summary>
        internal static RawBlob[] rawTouchBlobs = null;

        public int x
        {
            set { this.body.x = value; }
            get { return this.body.x; }
        }

        public int y
        {
            set { this.body.y = value; }
            get { return this.body.y; }
        }

        public int w
        {
            set { this.body.w = value; }
            get { return this.body.w; }
        }

        public int h
        {
            set { this.body.h = value; }
            get { return this.body.h; }
        }

        public int action
        {
            set { this.body.action = value; }
            get { return this.body.action; }
        }

        public RawBlob() :
            this(-1, 0, 0, 0, 0, TouchUp, false)
        { }

        public RawBlob(
            int	    id,
            int		x,
            int		y,
            int		w,
            int		h,
            int		a,
            bool isNewAction)
        {
            this.id = id;
            this.body.x = x;
            this.body.y = y;
            this.body.w = w;
            this.body.h = h;
            this.body.action = a;
            this.lastAction = RawBlob.TouchUp;
            this.isNewAction = isNewAction;
            this.waitingList = new Collection<RawBlobStruct>();
        }

        /// <summary>
        /// 入队列
        /// </summary>
        /// <param name="obj"></param>
        public void QueueRawTouch(ref RawBlobStruct obj)
        {
            // lastAction records the newest queued action rather than the one in body, so order
            // checks take samples that are still waiting into account.
            lastAction = obj.action;
            Int32 count = this.waitingList.Count();
            // Consecutive moves coalesce: a move arriving after a queued move replaces it. For
            // example, the queue [down, move(10,10)] plus move(20,20) becomes [down, move(20,20)].
            if (count > 0
                && this.waitingList[count - 1].action == RawBlob.TouchMove
                && obj.action == RawBlob.TouchMove)
            {
                this.waitingList[count - 1] = obj;
            }
            else
            {
                this.waitingList.Add(obj);
            }
        }

        /// <summary>
        /// 非队列后续点时使用，队列部分的往前提
        /// </summary>
        /// <returns></returns>
        public RawBlobStruct? ShiftRawTouch()
        {
            // Returns null when nothing is waiting. Otherwise it copies the oldest sample into
            // body, so the x, y, w, h and action properties reflect that sample.
            if (this.waitingList.Count() > 0)
            {
                RawBlobStruct objRawTouch = this.waitingList[0];
                this.body.x = objRawTouch.x;
                this.body.y = objRawTouch.y;
                this.body.w = objRawTouch.w;
                this.body.h = objRawTouch.h;
                this.body.action = objRawTouch.action;
                this.waitingList.RemoveAt(0);
                return objRawTouch;
            }
            else
            {
                return null;
            }
        }

        public static void InitRawBlobBuffer()
        {
            // The 32 slots are allocated only once. Later calls keep the array but replace every
            // entry with a fresh blob, which drops any queued samples and resets lastAction.
            if (RawBlob.rawTouchBlobs == null)
            {
                rawTouchBlobs = new RawBlob[32];
            }

            for (int i = 0; i < rawTouchBlobs.Length; i++)
            {
                RawBlob.rawTouchBlobs[i] = new RawBlob();
                // Each blob's id equals its index, and UpdateTouchData relies on this when it
                // looks blobs up by touch ID.
                RawBlob.rawTouchBlobs[i].id = i;
            }
        }

        /// <summary>
        /// Actions other than a move always pass. For a move, the straight-line distance between
        /// the old and new points is compared with TouchOptions.MoveDistThreshold. For example,
        /// (0,0) to (3,4) is 5 and passes only if the threshold is 5 or less.
        /// </summary>
        public static bool CheckIsMoving(int oldx, int oldy, int newx, int newy, int action)
        {
            if (action == RawBlob.TouchMove)
            {
                Vector vector = Point.Subtract(new Point(oldx, oldy), new Point(newx, newy));
                double dist = vector.Length;
                return dist >= TouchOptions.MoveDistThreshold;
            }
            else
            {
                return true;
            }
        }

        public static bool CheckInputBlob(int inputx, int inputy, int action, int lastAction)
        {
            // Allowed transitions: after an up, only a down; after a down or a move, only a move
            // or an up. An unknown lastAction rejects every action. The coordinates play no part
            // in the result.
            switch (lastAction)
            {
                case RawBlob.TouchUp:

                    // 非TouchDown的移动喷射直接跳过
                    return (action == RawBlob.TouchMove || action == RawBlob.TouchUp) ? false : true;
                case RawBlob.TouchDown:
                    return (action == RawBlob.TouchMove || action == RawBlob.TouchUp) ? true : false;
                case RawBlob.TouchMove:
                    return (action == RawBlob.TouchMove || action == RawBlob.TouchUp) ? true : false;
                default:
                    return false;
            }
        }
    }
}
