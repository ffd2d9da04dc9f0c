/*
 * Base for touch manipulators that drag, scale and rotate an element on its Canvas by editing its
 * RenderTransform matrix. When a touch-down leaves one finger present, initialization runs again:
 * it finds the element and its Canvas parent and converts the element's transform into a
 * MatrixTransform. Every touch-down also raises the element's z-order. DragScaleRotate applies one
 * frame's translation, scale ratio and rotation angle, limited by the size bounds, the enable
 * flags and, on inertia frames, the bound rectangle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 抽象的拖拉、伸縮和旋轉操作類。
    /// </summary>
    public abstract class DSRManipulator : Manipulator
    {
        #region === 是否啟動DSR ===
        /// <summary>
        /// 獲取或設置可否通過拖拉改變元素位置。
        /// </summary>
        public bool IsDragable { get; set; }
        /// <summary>
        /// 獲取或設置可否通過旋轉改變元素角度。
        /// </summary>
        public bool IsRotatable { get; set; }
        /// <summary>
        /// 獲取或設置可否通過縮放改變元素大小。
        /// </summary>
        public bool IsScaleable { get; set; }
        #endregion === 是否啟動DSR ===


        /// <summary>
        /// 獲取或設置是否啟動滑翔。
        /// </summary>
        public bool IsInertiaEnabled { get; set; }
        /// <summary>
        /// 內部變量。判斷是否開啟幀事件。
        /// </summary>
        private bool isEnterFrameOn;

        /// <summary>
        /// 獲取或設置撞邊檢測的邊界。
        /// </summary>
        public System.Nullable<Rect> BoundRect { get; set; }
        /// <summary>
        /// 獲取或設置旋轉角度降噪因數。
        /// </summary>
        public double AngleDamping{ get; set; }
        /// <summary>
        /// 獲取或設置位移量降噪因數。
        /// </summary>
        public double TranslateDamping{ get; set; }
        /// <summary>
        /// 獲取或設置縮放比降噪因數。
        /// </summary>
        public double ScaleDamping{ get; set; }
        /// <summary>
        /// 限制元素宽度最小值。
        /// </summary>
        protected double scaleMinSize = 120;
        /// <summary>
        /// 限制元素宽度最大值。
        /// </summary>
        protected double scaleMaxSize = 4096;
        /// <summary>
        /// 獲取當前元素的寬度。
        /// </summary>
        public double CurrentScaleWidth { get; private set; }
        /// <summary>
        /// 獲取當前元素的高度。
        /// </summary>
        public double CurrentScaleHeight { get; private set; }

        private int enterFrameID = 1; //do not zero

        /// <summary>
        /// 創建通用拖拉旋轉縮放基類。
        /// </summary>
        /// <param name="isDragable">開啟拖拉操作</param>
        /// <param name="isRotatable">開啟旋轉操作</param>
        /// <param name="isScaleable">開啟縮放操作</param>
        /// <param name="isInertialEnable">開啟動量系統</param>
        /// <param name="bound">撞邊檢測的邊界</param>
        /// <param name="scaleMinSize">元素尺寸最小值</param>
        /// <param name="scaleMaxSize">元素尺寸最大值</param>
        public DSRManipulator(bool isDragable, bool isRotatable, bool isScaleable, bool isInertialEnable, System.Nullable<Rect> bound, double scaleMinSize, double scaleMaxSize)
        {
            
            IsDragable = isDragable;
            IsRotatable = isRotatable;
            IsScaleable = isScaleable;
            IsInertiaEnabled = isInertialEnable;
            BoundRect = bound;
            this.scaleMinSize = scaleMinSize;
            this.scaleMaxSize = scaleMaxSize;
            // 初始化降噪因數
            AngleDamping = 
                TranslateDamping = 
                ScaleDamping = 0.95;
        }
        /// <summary>
        /// DSR操作的手指按下幀方式處理。
        /// </summary>
        public override void TouchDownHandler(TouchEventArgs e)
        {
            // Manager.TouchIDs already includes the finger just pressed, so a count of 1 means a
            // new touch sequence begins. Later fingers leave the existing matrix and frame state
            // alone.
            int CurrentTouchNumber = Manager.TouchIDs.Count;
            // 初始化等效替身
            if (CurrentTouchNumber == 1) // 第一次down（在过程中升起的情况）
            {
                StopEnterFrame(); // UI線程和EnterFrame線程同步
                InitManipulator();

                StartEnterFrame();
            }

            // This runs on every finger down, not only the first, so the touched element is lifted
            // above its siblings each time.
            BringToFront(); // 置頂
        }
        /// <summary>
        /// 操作初始化方法。
        /// </summary>
        protected override void InitManipulator()
        {
            InitUIElementAndParent();

            // 初始化矩陣
            if (UIObj != null && CanvasParent != null)
            {
                // Both the element and its Canvas are needed. DragScaleRotate reads UIObj and
                // CanvasParent without checking them.
                InitTransformMatrix();
            }
        }
        /// <summary>
        /// 操作執行方法。
        /// </summary>
        protected Vector DragScaleRotate(
            Point? globalCt, Vector vect, double ratio, double angle, bool isInertia)
        {
            #region === 矩陣解算 ===
            // 上一種狀態對象的當前狀態（東、西、南、北...）
            Matrix currMatrix = UIObj.RenderTransform.Value;

            // 求出編輯前的角度值
            double beforeAngle = TouchUtil.CalMatrixAngle(ref currMatrix);
            // 求出編輯前的對變化角度作用比值
            double beforeScaleX = TouchUtil.CalMatrixScaleX(ref currMatrix, beforeAngle);
            #endregion === 矩陣解算 ===


            // 求出縮放後的實際尺寸
            double scaledWidth = UIObj.RenderSize.Width * beforeScaleX;
            double scaledHeight = UIObj.RenderSize.Height * beforeScaleX;

            // 求出中點全局坐標
            Point screenCenter = UIObj.PointToScreen(new Point(
                UIObj.RenderSize.Width / 2,
                UIObj.RenderSize.Height / 2));

            // 編輯操作後物體的尺寸強制處理
            CurrentScaleWidth = scaledWidth * ratio;
            // ratio is the frame's relative scale factor, so the predicted size is the current
            // rendered size times ratio. The limit checks below test these predicted values.
            CurrentScaleHeight = scaledHeight * ratio;
            if(IsScaleable)// 啟用縮放
            {
                // If either side would fall below scaleMinSize, ratio is rescaled so the smaller
                // side lands exactly on the minimum. Example: a 200x100 element at scale 1 with
                // ratio 1.1 gives 220x110, and with a minimum of 120 the ratio becomes 1.1*120/110
                // = 1.2, giving 240x120. The maximum is handled the same way using the larger
                // side. When both limits are crossed, only the minimum is applied.
                if (CurrentScaleWidth < scaleMinSize ||
                CurrentScaleHeight < scaleMinSize)
                {
                    double currMinV = Math.Min(CurrentScaleWidth, CurrentScaleHeight);
                    ratio *= scaleMinSize / currMinV;
                }
                else if (CurrentScaleWidth > scaleMaxSize ||
                    CurrentScaleHeight > scaleMaxSize)
                {
                    double currMaxV = Math.Max(CurrentScaleWidth, CurrentScaleHeight);
                    ratio *= scaleMaxSize / currMaxV;
                }

            }
            else// 禁用縮放
            {
                ratio = 1;
            }

            if (!IsRotatable)
            {
                angle = 0;
            }
            if (!IsDragable)
            {
                vect.X = vect.Y = 0;
            }


            // 計算彈框因子
            if (isInertia)
            {
                // Bound clipping applies only on inertia frames. Moves driven by the fingers are
                // not clipped here.
                if (BoundRect!=null)
                {
                    if (!TouchUtil.RectContainPoint(BoundRect.Value, new Point(screenCenter.X + vect.X, screenCenter.Y + vect.Y)))
                    {
                        // The move is cut back to where the vector from the current screen center
                        // crosses the bound. Example: a center at (100,100) with vect (50,0) and a
                        // crossing point returned at (120,100) becomes vect (20,0). If no crossing
                        // is found, the move is cancelled.
                        System.Nullable<Point> crossPoint = TouchUtil.vectorCrossingRect(screenCenter, vect, BoundRect.Value);
                        if (!crossPoint.HasValue)
                        {
                            vect.X = 0;
                            vect.Y = 0;
                        }
                        else
                        {
                            vect.X = crossPoint.Value.X - screenCenter.X;
                            vect.Y = crossPoint.Value.Y - screenCenter.Y;
                        }
                    }
                }
            }


            // 將 經過變化的矩陣信息轉移給 經過變化前的矩陣信息

            // 對從左邊距水平-Canvas 和 頂邊距垂直-Canvas進行向職角賦值
            Point currCanvasTL = CanvasParent.PointFromScreen(globalCt.Value);
            // globalCt, mapped into canvas coordinates, is the pivot. Shifting by its negative
            // before rotating and scaling, and back afterwards, makes both happen around the touch
            // center. globalCt must have a value, since .Value on a null Point? throws
            // InvalidOperationException.
            currMatrix.Translate(-currCanvasTL.X, -currCanvasTL.Y);


            // 相對於自己旋轉，伸縮，相對於父容器位移
            if (IsRotatable)
            {
                // angle arrives in radians, while Matrix.Rotate takes degrees; for example PI/6
                // becomes 30.
                currMatrix.Rotate(angle * 180.0 / Math.PI);
            }
            if (IsScaleable)
            {
                currMatrix.Scale(ratio, ratio);

            }

            // The drag offset is added in the same step that undoes the pivot shift, so it is in
            // canvas units and is neither scaled nor rotated.
            currMatrix.Translate(vect.X + currCanvasTL.X, vect.Y + currCanvasTL.Y);


            // 更新回來
            UIObj.RenderTransform = new MatrixTransform(currMatrix);


            // Returns the move after the drag flag and bound clipping have been applied, so it can
            // differ from the vect passed in.
            return vect;
        }
        /// <summary>
        /// 開啟幀事件。
        /// </summary>
        protected void StartEnterFrame()
        {
            // Starting while already on does nothing, so enterFrameID is reset only on an
            // off-to-on change. StopEnterFrame mirrors this for on-to-off.
            if (!isEnterFrameOn)
            {
                isEnterFrameOn = true;
                enterFrameID = 1;
            }
        }
        /// <summary>
        /// 關閉幀事件。
        /// </summary>
        protected void StopEnterFrame()
        {
            if (isEnterFrameOn)
            {
                isEnterFrameOn = false;
                enterFrameID = 1;
            }
        }
    }
}
