/*
 * Receives raw touch reports, keeps the Blob tables, hit-tests the main window and routes down,
 * move, up, enter, leave, click and double-click events. It also runs the frame loop that drives
 * every gesture's OnFrame. InitTouchEntry must run first, because it builds basicEvts and both
 * timers and starts the socket timer. Frames come either from OnTouchEnterFrame, called as data
 * arrives, which stops the frame timer, or from the 20 ms frame timer, which the socket timer
 * re-enables once data has been quiet longer than its interval. The socket timer also refreshes
 * IsTimeSpanMoving and clears all blobs when input goes stale.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using RALNOLIO.Multitouch.Client;
using RALNOLIO.Multitouch.Controls;

namespace RALNOLIO.Multitouch
{
    internal static class TouchEntry
    {
        /// <summary>
        /// Result of the latest hit test, shared by HandleE and the hit-test callback; it falls
        /// back to the main window when nothing input-capable was hit.
        /// </summary>
        internal static IInputElement currentDisobj;
        internal static Window currTouchInputWindow;
        internal static DispatcherTimer frameTimer;
        internal static DispatcherTimer socketTimer;
        /// <summary>
        /// 当前帧。
        /// </summary>
        internal static long currFrameID = 0;
        /// <summary>
        /// Indexed by the TouchAction value in HandleE, so its order is down, move, up.
        /// </summary>
        static RoutedEvent[] basicEvts;
        /// <summary>
        /// Time of the last data-driven frame, compared by the socket timer to decide when to fall
        /// back to the frame timer.
        /// </summary>
        static long socketDataTimeStamp = 0;

        internal static void InitTouchEntry()
        {
            if (basicEvts == null)
            {
                basicEvts = new RoutedEvent[]
 {
 TouchEvent.TouchDownEvent,
 TouchEvent.TouchMoveEvent,
 TouchEvent.TouchUpEvent 
 };
            }
            if (frameTimer == null)
            {
                frameTimer = new DispatcherTimer();
                frameTimer.Tick += new EventHandler(OnTimerEnterFrame);
                // Not started here; OnSocketTimer enables it.
                frameTimer.Interval = TimeSpan.FromMilliseconds(20);
            }
            if (socketTimer == null)
            {
                socketTimer = new DispatcherTimer();
                socketTimer.Tick += new EventHandler(OnSocketTimer);
                socketTimer.Interval = TimeSpan.FromMilliseconds(20);
                socketTimer.Start();
            }
        }
        /// <summary>
        /// Ids index fixed 33-slot arrays (32 is the mouse), so any id outside them is dropped
        /// silently. The id is added to the tracked list before any blob exists for it.
        /// </summary>
        internal static void UpdateTouchEntry(int id, TouchAction action, int xx, int yy, int width, int height)
        {
            if (id < 0 || id >= Blob.currTouchBlobs.Length || id >= Blob.lastTouchBlobs.Length)
            {
                return;
            }

            if (Blob.touchIDs.IndexOf(id) < 0)
            { 
                Blob.touchIDs.Add(id);
            }

            // Starts as the reported coordinates; only downs and moves convert it to window
            // coordinates through the hit test, so up events carry the coordinates as given and
            // reuse the element from the earlier hit test.
            Point windowPt = new Point(xx, yy);
            if (action != TouchAction.TouchUp)
            {
                // The blob is created or updated before HandleE, which returns early when the slot
                // is empty.
                UpdateTouchBlobs(id, xx, yy, width, height);
                HitTestCurrDisobj(ref windowPt, xx, yy);
            }
            HandleE(id, (int)windowPt.X, (int)windowPt.Y, width, height, action);
        }

        private static void HitTestCurrDisobj(ref Point windowPt, int globalX, int globalY)
        {
            var win = Application.Current.MainWindow;
            // Converts screen to window coordinates with the window edges truncated to int: a
            // point at (500,300) with the window at Left 100.6, Top 50 becomes (400,250).
            windowPt.X = globalX - (int)win.Left;
            windowPt.Y = globalY - (int)win.Top;
            currentDisobj = null;
            // hitTestResult sets currentDisobj as results arrive, topmost first.
            VisualTreeHelper.HitTest(win, null, hitTestResult, new PointHitTestParameters(new Point(windowPt.X, windowPt.Y)));
            if (currentDisobj == null)
            {
                currentDisobj = win;
            }

            currTouchInputWindow = Application.Current.MainWindow;
        }
        private static void UpdateTouchUp(int id, int xx, int yy, int width, int height)
        {
            var dndBlob = Blob.currTouchBlobs[id];
            // Runs the click tests while the id is still in touchIDs and lastTouchBlobs[id] still
            // holds the previous tap, both of which the double-click test needs.
            RoutedEvent clickEvt = dndBlob.ProcessTouchUp();
            if (clickEvt != null)
            {
                TouchEventArgs args1 = new TouchEventArgs(clickEvt, id, xx, yy, width, height);
                args1.DownObj = dndBlob.DownObj;

                if (dndBlob.DownObj != null)
                {
                    // Click and double-click go to the pressed element, like the other basic
                    // events.
                    Dispatcher.DispatchBasicEvent(args1, dndBlob.DownObj); 
                }
            }
            for (int t = 0; t < Blob.touchIDs.Count; t++)
            {
                if (Blob.touchIDs[t].Equals(id))
                {
                    Blob.touchIDs.RemoveAt(t);
                    break;
                }
            }
            // The released blob becomes the previous tap for the next release's double-click test.
            Blob.lastTouchBlobs[id] = Blob.currTouchBlobs[id];
            Blob.currTouchBlobs[id] = null;
        }

        internal static void OnTouchEnterFrame()
        {
            // Stopping the timer keeps data-driven frames from being counted twice.
            socketDataTimeStamp = TouchUtil.GetTimer();
            if (frameTimer.IsEnabled)
            {
                frameTimer.Stop();
                frameTimer.IsEnabled = false;
            }
            OnTimerEnterFrame(null, null);
        }

        private static void OnSocketTimer(object sender, EventArgs e)
        {
            if (frameTimer.IsEnabled == false)
            {
                // Once data is older than one socket interval (20 ms), frame generation goes back
                // to the frame timer.
                if (TouchUtil.GetTimer() - socketDataTimeStamp > socketTimer.Interval.TotalMilliseconds)
                {
                    frameTimer.IsEnabled = true;
                }
            }

            // Runs on frames that are multiples of TimeSpanMove_FrameSpan, e.g. 0, 10 and 20 for a
            // span of 10, comparing each touch with where it was at the previous check.
            if (currFrameID % TouchOptions.TimeSpanMove_FrameSpan == 0)
            {
                for (int i = 0; i < Blob.touchIDs.Count; i++)
                {
                    var id = Blob.touchIDs[i];
                    var curr = Blob.currTouchBlobs[id];
                    if (curr != null)
                    {
                        curr.IsTimeSpanMoving = !Blob.HasNotMoved(curr.X, curr.Y, curr.TimeSpanPauseX, curr.TimeSpanPauseY, TouchOptions.TimeSpanMove_DistThreshold);
                        curr.TimeSpanPauseX = curr.X;
                        curr.TimeSpanPauseY = curr.Y;
                    }
                }
            }

            // When the socket client has sent no data for longer than
            // InputDataAlive_TimeThreshold, every blob is cleared.
            if (TouchUtil.GetTimer() - MTSocketClient.LastDataTimeStamp > TouchOptions.InputDataAlive_TimeThreshold)
            {
                MTSocketClient.ClearAllBlobs();
            }
        }
        private static void OnTimerEnterFrame(object sender, System.EventArgs e)
        {
            for (int i = 0; i < Blob.touchIDs.Count; i++)
            {
                int id = Blob.touchIDs[i];
                Blob curr = Blob.currTouchBlobs[id];
                // A blob whose last move stamped frame N keeps IsMoving on the tick for N; on the
                // tick for N+1, with no new move, its FrameID is behind and IsMoving is cleared.
                if (curr != null && curr.FrameID < currFrameID)
                {
                    curr.FrameID = currFrameID;
                    curr.IsMoving = false;
                }
            }
            //process gestures of each Application
            //我们需要的是不同程序的分类处理。
            var objs = MultiTouch.objTouchManagerDict.Values;
            // Iterates a copy of the managers, so the dictionary can change during gesture
            // handling without breaking the loop.
            foreach (TouchManager touchManager in objs.ToArray())
            {
                //Update pause frame
                touchManager.UpdateTouchPauseBlob(currFrameID);
                for (int i = 0; i < touchManager.GestureList.Count; i++)
                {
                    var gesture = touchManager.GestureList[i];
                    gesture.OnFrame(currFrameID);
                }
            }

            // The overlay redraws from the live touches every frame.
            if (TouchViewer.instance != null)
            {
                TouchViewer.instance.InvalidateVisual();
            }

            // The counter advances after all gestures have seen the frame, so moves arriving next
            // are stamped with the new number; it restarts at 0 one short of long.MaxValue.
            currFrameID++;
            if (currFrameID == long.MaxValue - 1)
            {
                currFrameID = 0;
            }
        }

        private static bool IsHitTestVisible(UIElement ui)
        {
            // Elements that are not UIElements have no opacity or visibility to check and count as
            // visible.
            if (ui == null) return true;
            return ui.Opacity > 0 && ui.IsVisible;
        }

        private static HitTestResultBehavior hitTestResult(HitTestResult result)
        {
            //首先找到一个能接受事件的控件
            if (result.VisualHit is IInputElement)
            {
                // A hidden or fully transparent element is passed over, and the next result below
                // it is tried.
                if (!IsHitTestVisible(result.VisualHit as UIElement))
                    //继续向上找，直到找到一个显示的控件
                    return HitTestResultBehavior.Continue;
                currentDisobj = result.VisualHit as IInputElement;
                return HitTestResultBehavior.Stop;
            }
            else
            {
                //似乎不可能运行到这,如果result返回的不是IInputElement类型的对象的话
                //则从该局部区域的顶层对象开始,搜索第一个可以接受鼠标事件的控件
                DependencyObject parent = VisualTreeHelper.GetParent(result.VisualHit);
                // For a visual that cannot take input, the nearest ancestor that can is used
                // instead.
                while (parent != null)
                {
                    if (parent is IInputElement)
                    {
                        currentDisobj = parent as IInputElement;
                        if (IsHitTestVisible(currentDisobj as UIElement) == false)
                            return HitTestResultBehavior.Continue;
                        break;
                    }
                    parent = VisualTreeHelper.GetParent(parent);
                }
                if (parent != null) return HitTestResultBehavior.Stop;
            }
            //找到触点下的空白区域中的父窗口
            return HitTestResultBehavior.Continue;
        }

        private static Blob UpdateTouchBlobs(int id, int xx, int yy, int width, int height)
        {
            //update current touch-blob index
            Blob result;
            // An empty slot means a new touch, or a move for an id not yet seen, and gets a fresh
            // Blob stamped with the current frame.
            if (Blob.currTouchBlobs[id] == null)
            {
                Blob.currTouchBlobs[id] = new Blob(id, xx, yy, width, height, currFrameID);
                result = Blob.currTouchBlobs[id];
            }
            else
            {
                result = Blob.currTouchBlobs[id];
                result.UpdateMovePosition(xx, yy, width, height);
            }
            return result;
        }

        private static void HandleE(int id, int xx, int yy, int width, int height, TouchAction action)
        {
            Blob dndBlob = Blob.currTouchBlobs[id];
            // An event for an id with no live blob is ignored.
            if (dndBlob == null)
                return;

            RoutedEvent basicEvt = basicEvts[(int)action];
            if (action == TouchAction.TouchDown)
            {
                // The pressed element is recorded before dispatch, so this down event and all
                // later basic events for the touch go to it.
                dndBlob.DownObj = currentDisobj;
            }
            TouchEventArgs args = new TouchEventArgs(basicEvt, id, xx, yy, width, height);
            args.IsMoving = dndBlob.IsMoving;
            args.IsTimeSpanMoving = dndBlob.IsTimeSpanMoving;
            args.DownObj = dndBlob.DownObj;

            if (dndBlob.DownObj != null)
            {
                Dispatcher.DispatchBasicEvent(args, dndBlob.DownObj);
            }

            if (action == TouchAction.TouchDown)
            {
                TouchEventArgs args2 = new TouchEventArgs(TouchEvent.TouchEnterEvent, id, xx, yy, width, height);
                Dispatcher.DispatchBasicEvent(args2, currentDisobj);
                dndBlob.LastObj = currentDisobj;
            }
            else if (action == TouchAction.TouchUp)
            {
                // Up events get no new hit test, so the leave event goes to the element the touch
                // was last over before UpdateTouchUp retires the blob.
                TouchEventArgs args2 = new TouchEventArgs(TouchEvent.TouchLeaveEvent, id, xx, yy, width, height);
                Dispatcher.DispatchBasicEvent(args2, dndBlob.LastObj);
                UpdateTouchUp(id, xx, yy, width, height);
            }
            else
            {
                for (int n = 0; n < Blob.touchIDs.Count; n++)
                {
                    if (Blob.touchIDs[n].Equals(args.TouchID))
                    {
                        // The element under the finger changed since the last report: the old one
                        // gets a leave event and the new one an enter event.
                        if (dndBlob.LastObj != currentDisobj)
                        {
                            if (dndBlob.LastObj != null)
                            {
                                TouchEventArgs lArgs = new TouchEventArgs(TouchEvent.TouchLeaveEvent, id, xx, yy, width, height);
                                Dispatcher.DispatchBasicEvent(lArgs, dndBlob.LastObj);

                            }
                            TouchEventArgs eArgs = new TouchEventArgs(TouchEvent.TouchEnterEvent, id, xx, yy, width, height);
                            Dispatcher.DispatchBasicEvent(eArgs, currentDisobj);

                            dndBlob.LastObj = currentDisobj;
                        }
                        // When the finger is over an element other than the pressed one, that
                        // element also gets a move event with DownObj null, so
                        // DispatchBasicEvent's hidden-element check does not apply to it.
                        if (dndBlob.DownObj != currentDisobj)
                        {
                            TouchEventArgs moveArgs = new TouchEventArgs(TouchEvent.TouchMoveEvent, id, xx, yy, width, height);
                            moveArgs.DownObj = null;
                            moveArgs.Source = currentDisobj;
                            moveArgs.IsMoving = true;
                            Dispatcher.DispatchBasicEvent(moveArgs, currentDisobj);
                        }
                    }
                }
            }
        }
    }
}
