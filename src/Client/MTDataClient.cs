/*
 * Turns incoming touch records into queued per-ID touch samples. Init must run first: it rebuilds
 * the shared RawBlob table and keeps a reference to it, and UpdateTouchData then indexes that
 * table by touch ID. Each record is read as ID, action, x, y, w, h. A record is dropped when its
 * ID would exceed the touch limit, when its action breaks the down/move/up order, or when a move
 * is too short; every other record is queued on that ID's blob.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch.Client
{
    /// <summary>
    /// 负责解析二进制数据，处理后传给多点触控管理器
    /// </summary>
    class MTDataClient
    {
        public RawBlob[] rawTouchBlobs
        {
            get;
            private set;
        }

        protected long lastActiveDataTimeStamp;

        public MTDataClient()
        {
            this.lastActiveDataTimeStamp = 0;
        }

        public virtual void Init()
        {
            RawBlob.InitRawBlobBuffer();
            // This client and RawBlob now share one table, so samples queued here land in the
            // static RawBlob.rawTouchBlobs entries.
            this.rawTouchBlobs = RawBlob.rawTouchBlobs;
        }

        public virtual void Dispose()
        { }

        protected void UpdateTouchData(
            Int64 frameID,
            Int64 timeStamp,
            Collection<int[]> touchDatas)
        {
            // An exception from any record, such as one shorter than six ints or an ID outside the
            // table, silently ends the whole batch. Records handled before it stay queued.
            try
            {
                RawBlob rawTouchBlob;
                int count = touchDatas.Count();
                for (int i = 0; i < count; ++i)
                {
                    int[] item = touchDatas[i];
                    int Id = item[0];
                    if (IsBeyondMaxTouchCount(Id))
                        continue;

                    int action = item[1];
                    int x = item[2];
                    int y = item[3];
                    // The ID indexes the shared table directly, so it must lie within the table's
                    // length.
                    rawTouchBlob = this.rawTouchBlobs[Id];
                    // The order check uses the blob's lastAction, which is the newest queued
                    // action. The move check compares against the body position, which changes
                    // only when ShiftRawTouch takes a sample off the queue.
                    if (RawBlob.CheckInputBlob(x, y, action, rawTouchBlob.lastAction)
                        && RawBlob.CheckIsMoving(rawTouchBlob.x, rawTouchBlob.y, x, y, action))
                    {
                        RawBlobStruct obj = new RawBlobStruct();
                        obj.action = action;
                        obj.x = x;
                        obj.y = y;
                        obj.w = item[4];
                        obj.h = item[5];

                        rawTouchBlob.QueueRawTouch(ref obj);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An ID that is already tracked is never over the limit. A new ID is rejected once the
        /// tracked count reaches TouchOptions.MaxTouchCount.
        /// </summary>
        bool IsBeyondMaxTouchCount(int id)
        {
            if (Blob.touchIDs.IndexOf(id) >= 0)
                return false;

            return Blob.touchIDs.Count >= TouchOptions.MaxTouchCount;
        }
    }
}
