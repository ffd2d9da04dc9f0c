using System;
using System.Runtime.InteropServices;

namespace RALNOLIO.Multitouch.Client
{
    enum SocketProtocolFormat
    {
        /// <summary>
        /// The comments give the record layout for each format. Only Format0x0102 carries height
        /// and width per point.
        /// </summary>
        Format0 = 0,                     /* Form (CNT, (ID, Action, x, y)_(i), X1, X2)*/
        Format1 = 1,                     /* Form (CNT, (ID, x, y)_(i), X1, X2)*/
        Format0x0102 = 2            /* Form (CNT, (ID, Action, x, y, height, width)_(i), X1, X2)*/
    }

    public enum ConnectRequestType
    {
        RQST_RAWDATA_INSIDE = 1, /* Only Inside touch points */
        RQST_RAWDATA_ALL = 2 /* Inside + Outside get back */
    }
}
