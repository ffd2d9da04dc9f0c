/*
 * Turns mouse presses into a synthetic touch with id 32, so touch handling can run without a touch
 * screen. HandleMouseDown, HandleMouseMove and HandleMouseUp record positions and move MouseAction
 * from 0 (down) to 2 (up). When TestIsValidTouch is called, it promotes a held press to a valid
 * touch once a frame delay has passed and the cursor lies clear of every touch blob.
 * GetMouseTouchData then packs the state into a six-int record and advances the state. All of this
 * state lives on one shared instance.
 */
using System;
using System.Linq;
using System.Windows;

namespace RALNOLIO.Multitouch.Client
{
    /// <summary>
    /// mouse input handle.
    /// 1, when touch screen is disconnected to PC,use this mouse input to inject touch.
    /// 2, be used when debugging.
    /// </summary>
    class MouseInput
    {
        #region Singleton
        static MouseInput _Instance;

        /// <summary>
        /// Created lazily on first read; every caller shares this one instance and its press state.
        /// </summary>
        public static MouseInput Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MouseInput();
                }
                return _Instance;
            }
        }
        #endregion
        /// <summary>
        /// Set to true in the constructor; while false, TestIsValidTouch never validates a press.
        /// </summary>
        public bool EnableMouseInput { get; internal set; }

        private MouseInput()
        {
            EnableMouseInput = true;
        }

        public bool IsValidTouch { get; private set; }

        /// <summary>
        /// mouse down state: 0 is down,1 is down done,2 is up
        /// </summary>
        public int MouseAction { get; private set; }

        public bool IsMouseDown { get; private set; }

        public int MouseDownX { get; private set; }

        public int MouseDownY { get; private set; }

        /// <summary>
        /// the current frame of the mouse down event.
        /// </summary>
        public long MouseDownFrame { get; private set; }

        public int CurrMouseX { get; private set; }

        public int CurrMouseY { get; private set; }

        public void Init()
        {
            // Clears positions and flags so no press is in progress; MouseAction is left as it
            // was.
            MouseDownX = MouseDownY = 0;
            CurrMouseX = CurrMouseY = 0;
            MouseDownFrame = -10000;
            IsValidTouch = IsMouseDown = false;
        }

        public void Dispose()
        {
        }

        public void TestIsValidTouch()
        {
            // Does its work at most once per press: after IsValidTouch turns true it stays true
            // until GetMouseTouchData builds an up record or a new press resets it.
            if (EnableMouseInput && !IsValidTouch)
            {
                if (IsMouseDown)
                {
                    // Example: a press at frame 500 with InputMouseDelayFrameCount 5 can become
                    // valid from frame 505 on; before that the call changes nothing.
                    if (TouchEntry.currFrameID - MouseDownFrame >= TouchOptions.InputMouseDelayFrameCount)
                    {
                      //if current touch collide any depicted blob,cancel the mouse.
                        Rect rect = default(Rect);
                        // A current blob blocks the mouse if the cursor lies in a rectangle
                        // spanning blob.X ± Width and blob.Y ± Height; a blob at (100,100) sized
                        // 10×10 covers 90 to 110 on both axes, so a cursor at (105,95) keeps the
                        // press invalid for this call.
                        for (int i = 0; i < Blob.touchIDs.Count; i++)
                        {
                            int j = Blob.touchIDs[i];
                            // Id 32 is the mouse's own touch, so it is skipped and cannot block
                            // itself.
                            if (j != 32)//touch branch
                            {
                                Blob blob = Blob.currTouchBlobs[j];
                                if (blob != null)
                                {
                                    rect.X = blob.X - blob.Width;
                                    rect.Y = blob.Y - blob.Height;
                                    rect.Width = blob.Width * 2;
                                    rect.Height = blob.Height * 2;
                                    if (rect.Contains(CurrMouseX, CurrMouseY))
                                    {
                                        return;
                                    }
                                }
                            }
                        }

                        // Blobs from the last frame are checked too, over slots 0 to 31, with the
                        // same doubled rectangle.
                        for (int i = 0; i < 32; i++)
                        {
                            Blob blob = Blob.lastTouchBlobs[i];
                            if (blob != null)
                            {
                                rect.X = blob.X - blob.Width;
                                rect.Y = blob.Y - blob.Height;
                                rect.Width = blob.Width * 2;
                                rect.Height = blob.Height * 2;
                                if (rect.Contains(CurrMouseX, CurrMouseY))
                                {
                                    return;
                                }
                            }
                        }

                        // Reached only when no blob rectangle holds the cursor.
                        IsValidTouch = true;
                    }
                }
            }
        }

        /// <summary>
        /// get mouse touch data.
        /// 
        /// touch_id = 32
        /// </summary>
        public int[] GetMouseTouchData()
        {
            // Record layout: id 32, MouseAction, current x and y, then two fixed 25s.
            int[] data = new int[6];
            data[0] = 32;//touch_id
            data[1] = MouseAction;
            data[2] = CurrMouseX;
            data[3] = CurrMouseY;
            data[4] = 25;
            data[5] = 25;

            // Advancing 0 to 1 puts the down state into exactly one record; later records report 1
            // until the button is released.
            if (MouseAction == 0)
            {
                MouseAction = 1;
            }
            else if (MouseAction == 2)
            {
                // The up record is still returned, but IsValidTouch drops, so the next press must
                // be validated again.
                IsValidTouch = false;
            }
            return data;
        }

        internal void HandleMouseDown(int xx, int yy)
        {
            // A second down while already pressed is ignored, keeping the first press position and
            // frame.
            if (!IsMouseDown)
            {
                MouseDownX = xx;
                MouseDownY = yy;
                CurrMouseX = xx;
                CurrMouseY = yy;
                IsValidTouch = false;

                IsMouseDown = true;
                MouseAction = 0;

                // The validation delay in TestIsValidTouch is counted from this frame.
                MouseDownFrame = TouchEntry.currFrameID;
            }
        }

        /// <summary>
        /// Updates only the current position; MouseDownX and MouseDownY keep the press origin.
        /// </summary>
        internal void HandleMouseMove(int xx, int yy)
        {
            CurrMouseX = xx;
            CurrMouseY = yy;
        }

        /// <summary>
        /// if there is any common touch point exist.
        /// </summary>
        /// <returns></returns>
        private bool IsTrueTouchPointExist()
        {
            if (Blob.touchIDs.Count <= 0)
            {
                return false;
            }
            if (Blob.touchIDs.Count > 1)
            {
                return true;
            }
            return Blob.touchIDs[0] != 32;
        }

        internal void HandleMouseUp(int xx, int yy)
        {
            // Sets state 2 whether or not the press was ever validated.
            CurrMouseX = xx;
            CurrMouseY = yy;
            IsMouseDown = false;
            MouseAction = 2;
        }
    }
}
