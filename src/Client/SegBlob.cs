/*
 * A first-in, first-out list of touch samples built on Collection. Enqueue appends to the end, and
 * Dequeue removes from the front, returning null instead of throwing when the list is empty.
 * Removing index 0 shifts the remaining items down, so each Dequeue takes time proportional to the
 * count.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch.Client
{
    /// <summary>
    /// 段落Blob
    /// </summary>
    class SegBlob : Collection<RawBlobStruct>
    {
        /// <summary>
        /// 创建一个指定段落标志的实例.
        /// </summary>
        public SegBlob()
        {
        }

        /// <summary>
        /// 入队列
        /// </summary>
        /// <param name="obj"></param>
        public void Enqueue(ref RawBlobStruct obj)
        {
            this.Add(obj);
        }

        /// <summary>
        /// 出队列
        /// </summary>
        /// <returns></returns>
        public RawBlobStruct? Dequeue()
        {
            if (this.Count() > 0)
            {
                RawBlobStruct objRawTouch = this[0];
                this.RemoveAt(0);
                return objRawTouch;
            }
            else
            {
                return null;
            }
        }
    }
}
