using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using RALNOLIO.Multitouch.Client;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// Entry point of the library: starts touch input and attaches gestures to elements.
    /// </summary>
    public static class MultiTouch
    {
        /// <summary>
        /// One TouchManager per element that has gestures; TouchEntry's frame loop walks them.
        /// </summary>
        internal static Dictionary<IInputElement, TouchManager> objTouchManagerDict = new Dictionary<IInputElement, TouchManager>();

        /// <summary>
        /// The UI thread's object, whose Dispatcher the socket thread and timers post touches to.
        /// </summary>
        internal static DispatcherObject mainWinRef;

        /// <summary>
        /// Starts the frame loop and connects to the touch server. Call it on the UI thread;
        /// connectFail runs on the socket thread when the server can't be reached.
        /// </summary>
        public static void Init(ZeroParamHandler connectFail)
        {
            mainWinRef = Application.Current;
            TouchEntry.InitTouchEntry();
            Process process = Process.GetCurrentProcess();
            MTSocketClient.appExePath = process.MainModule.FileName;
            MTSocketClient.appProcessId = process.Id;
            MTSocketClient.ConnectFailCallBack = connectFail;
            MTSocketClient.Init();
        }

        /// <summary>
        /// Attaches gesture to element; handler, which may be null, receives the gesture's event.
        /// </summary>
        public static void EnableGesture(IInputElement element, BaseGesture gesture, Delegate handler)
        {
            TouchManager manager;
            if (!objTouchManagerDict.TryGetValue(element, out manager))
            {
                manager = new TouchManager(element);
                objTouchManagerDict.Add(element, manager);
            }
            manager.AddGesture(gesture, handler);
        }

        /// <summary>
        /// Takes every gesture off element and forgets its manager.
        /// </summary>
        public static void DisableAllGesture(IInputElement element)
        {
            TouchManager manager;
            if (objTouchManagerDict.TryGetValue(element, out manager))
            {
                manager.RemAllGesture();
                manager.Dispose();
                objTouchManagerDict.Remove(element);
            }
        }
    }
}
