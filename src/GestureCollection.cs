/*
 * Ordered list of gestures with no behavior beyond Collection<BaseGesture>.
 */
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch
{

    /// <summary>
    /// 某个程序的手势集合。
    /// </summary>
    internal class GestureCollection : Collection<BaseGesture>
    {
        #region 构造函数
    
        public GestureCollection() : base()
        {
        }

        #endregion
    }
}
