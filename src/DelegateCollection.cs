using System;
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch
{

    /// <summary>
    /// 某个程序的委托集合。
    /// </summary>
    internal class DelegateCollection : Collection<Delegate>
    {
        #region 构造函数

        /// <summary>
        /// 初始化DelegateCollection的实例。
        /// </summary>
        public DelegateCollection()
            : base()
        {
        }

        #endregion
    }
}
