using RALNOLIO.Multitouch.Client;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// Settings shared by the whole library. A frame is 20 ms; distances are screen pixels.
    /// </summary>
    public static class TouchOptions
    {
        /// <summary>
        /// A click may move less than this many pixels on each axis.
        /// </summary>
        public static double ClickDistThreshold = 10;
        /// <summary>
        /// A click lasts fewer frames than this; the two downs of a double click are as close.
        /// </summary>
        public static int ClickFrameThreshold = 15;
        /// <summary>
        /// Frames a recognized gesture waits before it is raised, so a later touch can cancel it.
        /// </summary>
        public static int DelayRecognizeFrameCount = 5;
        /// <summary>
        /// Pixels a touch must move within TimeSpanMove_FrameSpan frames to count as moving.
        /// </summary>
        public static double TimeSpanMove_DistThreshold = 10;
        public static int TimeSpanMove_FrameSpan = 5;
        /// <summary>
        /// Fingers that make a multi-touch gesture.
        /// </summary>
        public static int MultiTouchCount = 2;
        /// <summary>
        /// A raw move closer than this many pixels to the last one is dropped.
        /// </summary>
        public static int MoveDistThreshold = 2;
        /// <summary>
        /// Touches tracked at once; a new one past this count is refused.
        /// </summary>
        public static int MaxTouchCount = 32;
        public static bool IsDoubleClickEnabled = true;
        /// <summary>
        /// Frames the left mouse button is held before it becomes a touch.
        /// </summary>
        public static int InputMouseDelayFrameCount = 5;
        /// <summary>
        /// Milliseconds without touch data after which every touch is released.
        /// </summary>
        public static long InputDataAlive_TimeThreshold = 1000;
        /// <summary>
        /// The touch server's address and port.
        /// </summary>
        public static string IP_Address = "127.0.0.1";
        public static int Port = 18620;
        /// <summary>
        /// The ConnectRequestType sent to the server, as its number.
        /// </summary>
        public static int Request = (int)ConnectRequestType.RQST_RAWDATA_INSIDE;
    }
}
