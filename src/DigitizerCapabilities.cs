/*
 * Static queries about the machine's touch digitizer through the User32 wrapper. Status reads the
 * SM_DIGITIZER value as DigitizerStatus flags, and each Is property reads it again on every access
 * and tests one flag. MaxumumTouches returns the SM_MAXIMUMTOUCHES value.
 */
using System;
using System.Windows;
using RALNOLIO.Multitouch.Utility;

namespace RALNOLIO.Multitouch
{
    internal static class DigitizerCapabilities
    {
        // http://msdn.microsoft.com/en-us/library/dd940534.aspx
        public static DigitizerStatus Status
        {
            get
            {
                // http://pinvoke.net/default.aspx/user32/GetSystemMetrics.html
                return (DigitizerStatus)User32.GetDigitizerCapabilities(
                    User32.DigitizerIndex.SM_DIGITIZER);
            }
        }

        public static int MaxumumTouches
        {
            get
            {
                return User32.GetDigitizerCapabilities(
                    User32.DigitizerIndex.SM_MAXIMUMTOUCHES);
            }
        }

        public static bool IsIntegratedTouch
        {
            // A nonzero masked value means the flag is set. The other flag properties below follow
            // the same pattern.
            get { return (Status & DigitizerStatus.IntegratedTouch) != 0; }
        }
        public static bool IsExternalTouch
        {
            get { return (Status & DigitizerStatus.ExternalTouch) != 0; }
        }
        public static bool IsIntegratedPan
        {
            get { return (Status & DigitizerStatus.IntegratedPan) != 0; }
        }
        public static bool IsExternalPan
        {
            get { return (Status & DigitizerStatus.ExternalPan) != 0; }
        }
        public static bool IsMultiInput
        {
            get { return (Status & DigitizerStatus.MultiInput) != 0; }
        }
        public static bool IsStackReady
        {
            get { return (Status & DigitizerStatus.StackReady) != 0; }
        }
        public static bool IsMultiTouchReady
        {
            get { return (Status & DigitizerStatus.MultiTouchReady) != 0; }
        }
        public static bool IsTouchWindows(IntPtr hWnd)
        {
            uint flags;
            // Only the returned boolean is used; the registration flags written to the out
            // parameter are discarded.
            return User32.IsTouchWindow(hWnd, out flags);
        }
    }
}
