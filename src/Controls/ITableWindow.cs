/*
 * Keeps every open window of this type in one shared list sorted by a stacking number, and turns
 * mouse input across the application into touch data. Activating a window gives it the next number
 * in its band and re-sorts the list. The static constructor registers class-wide preview mouse
 * handlers that forward left-button positions to MouseInput and mark mouse events handled unless
 * EnableMouseEvent is true. It also starts the multitouch connection and a 20 ms timer. On each
 * tick, a valid mouse touch is read as six integers and passed to TouchEntry.UpdateTouchEntry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALNOLIO.Multitouch.Client;
using System.Windows.Ink;
using System.Windows.Threading;

namespace RALNOLIO.Multitouch.Controls
{
    public class ITableWindow : Window
    {
        #region FIELD

        /// <summary>
        /// Topmost windows start counting their Z_Index from this base, the others from
        /// NORMAL_ZORDER_BASE.
        /// </summary>
        public const uint TOPMOST_ZORDER_BASE = 10000;

        public const uint NORMAL_ZORDER_BASE = 0;

        /// <summary>
        /// Holds each live window from construction until its Closed event, ordered by ascending
        /// Z_Index after each activation, so the last entry is the most recently activated window
        /// of the highest band.
        /// </summary>
        internal static List<ITableWindow> Windows = new List<ITableWindow>();

        #endregion

        /// <summary>
        /// While false, every mouse event reaching the class handlers is marked handled, so
        /// ordinary mouse handlers that skip handled events never see it and the mouse acts only
        /// through the touch path.
        /// </summary>
        public static bool EnableMouseEvent = false;
        
        static DispatcherTimer FrameTimer;
        internal static Dictionary<int, int> TouchIDDict = new Dictionary<int, int>();
        internal static int TouchDataCount = 0;

        /// <summary>
        /// Stays 0 until the window is first activated.
        /// </summary>
        public uint Z_Index { get; private set; }

        public ITableWindow()
        {
            Windows.Add(this);
            Activated += new EventHandler(TouchWindow_Activated);
            Closed += new EventHandler(TouchWindow_Closed);
            Loaded += ITableWindow_Loaded;
        }

        void ITableWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= ITableWindow_Loaded;
        }
        private void TouchWindow_Closed(object sender, EventArgs e)
        {
            // Removing a freshly created delegate works because delegate equality compares target
            // and method, not instance.
            Activated -= new EventHandler(TouchWindow_Activated);
            Closed -= new EventHandler(TouchWindow_Closed);
             Windows.Remove(this);
        }

        private void TouchWindow_Activated(object sender, EventArgs e)
        {
            // Example: a normal window activated while other normal windows hold 3 and 5 gets 6;
            // the first topmost window gets 10001. Because the window skips its own number,
            // re-activating the top window at 5 gives it 4, still above the rest.
            Z_Index = SearchMaxZOrder() + 1;
            Windows.Sort(this.SortByZOrder);
        }

        private uint SearchMaxZOrder()
        {
            // Starting from the band base keeps topmost numbers above normal ones as long as
            // normal windows stay under 10000 activations.
            uint maxZIndex = this.Topmost? TOPMOST_ZORDER_BASE : NORMAL_ZORDER_BASE;
            foreach (ITableWindow win in Windows)
            {
                if (win != this)
                {
                    // Only windows in the same topmost band compete.
                    if (win.Topmost == this.Topmost && win.Z_Index > maxZIndex)
                    {
                        maxZIndex = win.Z_Index;
                    }
                }
            }
            return maxZIndex;
        }

        private int SortByZOrder(ITableWindow win1, ITableWindow win2)
        {
            return win1.Z_Index.CompareTo(win2.Z_Index);
        }

        #region sharing
        /// <summary>
        /// Runs once per application before the first window or static member is used, so the
        /// handlers and timer are shared by all windows.
        /// </summary>
        static ITableWindow()
        {
            // Class handlers on UIElement fire for every element the preview event tunnels
            // through, starting at the window root; marking it handled there stops later
            // non-handledEventsToo handlers on the route.
            EventManager.RegisterClassHandler(
                  typeof(UIElement),
                  UIElement.PreviewMouseLeftButtonDownEvent,
                  new MouseButtonEventHandler(HandleITableLeftMouseDown), false);

            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseLeftButtonUpEvent,
                new MouseButtonEventHandler(HandleITableLeftMouseUp), false);

            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseMoveEvent,
                new MouseEventHandler(HandleITableLeftMouseMove), false);


            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseDownEvent,
                new RoutedEventHandler(HandleITableMouseAction), false);

            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseRightButtonDownEvent,
                new RoutedEventHandler(HandleITableMouseAction), false);

            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseRightButtonUpEvent,
                new RoutedEventHandler(HandleITableMouseAction), false);

            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseUpEvent,
                new RoutedEventHandler(HandleITableMouseAction), false);

            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseWheelEvent,
                new RoutedEventHandler(HandleITableMouseAction), false);
                
            // ConnectFailed is the callback used when the multitouch connection cannot be made.
            MultiTouch.Init(ConnectFailed);

            // Each frame hands the mouse's touch, when it is one, to TouchEntry.
            MouseInput.Instance.Init();
            // DispatcherTimer ticks on the UI thread, so OnEnterFrame touches MouseInput on the
            // same thread as the mouse handlers.
            FrameTimer = new DispatcherTimer();
            FrameTimer.Tick += new EventHandler(OnEnterFrame);
            FrameTimer.Interval = TimeSpan.FromMilliseconds(20);
            FrameTimer.Start();
        }

        private static void ConnectFailed()
        {
            MessageBox.Show("Warning: PQMultiTouch Server not running.");
        }

        private static void HandleITableLeftMouseDown(Object sender, MouseButtonEventArgs args)
        {
            // sender is a Window only when the handler runs on the window itself; for other
            // elements the cast gives null and nothing is forwarded.
            HandleMouseAction(args, sender as Window, MouseAction.MouseDown);
            args.Handled = !EnableMouseEvent;
        }

        private static void HandleITableLeftMouseUp(Object sender, MouseButtonEventArgs args)
        {
            HandleMouseAction(args, sender as Window, MouseAction.MouseUp);
            args.Handled = !EnableMouseEvent;
        }
        private static void HandleITableLeftMouseMove(Object sender, MouseEventArgs args)
        {
            HandleMouseAction(args, sender as Window, MouseAction.MouseMove);
            args.Handled = !EnableMouseEvent;
        }

        /// <summary>
        /// Right button, wheel and generic up/down events are suppressed the same way but never
        /// forwarded as touches.
        /// </summary>
        private static void HandleITableMouseAction(Object sender, RoutedEventArgs args)
        {
            args.Handled = !EnableMouseEvent;
        }


        private static void HandleMouseAction(MouseEventArgs e, Window win, MouseAction action)
        {
            if (win != null)
            {
                Point position = e.GetPosition(win);
                // Converting to screen coordinates puts mouse positions in a frame shared by all
                // windows; the casts below truncate, so 120.7 becomes 120.
                position = win.PointToScreen(position);
                switch (action)
                {
                    case MouseAction.MouseDown:
                        MouseInput.Instance.HandleMouseDown((int)position.X, (int)position.Y);
                        break;
                    case MouseAction.MouseMove:
                        MouseInput.Instance.HandleMouseMove((int)position.X, (int)position.Y);
                        break;
                    case MouseAction.MouseUp:
                        MouseInput.Instance.HandleMouseUp((int)position.X, (int)position.Y);
                        break;
                }
            }
        }

        private void Window1_StylusDown(object sender, StylusDownEventArgs e)
        {
        }

        private void Window1_StylusMove(object sender, StylusEventArgs e)
        {
        }

        private void Window1_StylusUp(object sender, StylusEventArgs e)
        {
        }

        #endregion
        private static void OnEnterFrame(object sender, EventArgs e)
        {
            // IsValidTouch is refreshed first, so the check below reads this tick's state.
            MouseInput.Instance.TestIsValidTouch();
            if (MouseInput.Instance.IsValidTouch)
            {
                int[] data = MouseInput.Instance.GetMouseTouchData();
                // Element 1 is cast to TouchAction and the rest pass through in order, so the
                // array from GetMouseTouchData must hold at least six values.
                TouchEntry.UpdateTouchEntry(data[0], (TouchAction)data[1], data[2], data[3], data[4], data[5]);
            }
        }
    }
}
