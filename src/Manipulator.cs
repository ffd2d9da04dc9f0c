/*
 * Gesture base that ties a touch gesture to the UIElement it is attached to and to that element's
 * Canvas parent. InitUIElementAndParent resolves both once. InitTransformMatrix moves the
 * element's whole placement into a MatrixTransform with a top-left origin and zeroed
 * Canvas.Left/Top, and BringToFront raises its ZIndex. Subclasses call these from InitManipulator
 * before editing the matrix.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 觸控回應式手勢的抽象父類，提供一系列基本方法。
    /// </summary>
    public abstract class Manipulator : BaseGesture
    {
        #region === 交互作用點 ===
        /// <summary>
        /// 設置或獲取是否簡單的置頂操作。
        /// </summary>
        public bool isBringToFront { get; set; }
        /// <summary>
        /// 獲取觸控回應的交互組件的作用畫布。
        /// </summary>
        public Canvas CanvasParent { get; private set; }
        /// <summary>
        /// 獲取觸控回應元件。
        /// </summary>
        public UIElement UIObj { get; private set; }
        #endregion === 交互作用點 ===

        /// <summary>
        /// 創建簡單回應式手勢。
        /// </summary>
        public Manipulator()
        {
            isBringToFront = true;
        }
        /// <summary>
        /// The element and canvas references are dropped before the base cleanup runs.
        /// </summary>
        protected internal override void Dispose()
        {
            UIObj = null;
            CanvasParent = null;
            base.Dispose();
        }
        /// <summary>
        /// 操作初始化方法。
        /// </summary>
        protected virtual void InitManipulator()
        {

        }
        /// <summary>
        /// 操作初始化方法。
        /// </summary>
        protected void InitUIElementAndParent()
        {
            if (UIObj == null)
            {
                // The element is resolved once and kept; later calls do not read Obj again.
                UIObj = Obj as UIElement;
            }
            if (UIObj == null)
            {
                return;
            }

            // 找到UIObj作用的CanvasParent
            if (CanvasParent == null)
            {
                // CanvasParent is null when the immediate parent is not a Canvas. The matrix setup
                // and BringToFront then do nothing.
                DependencyObject parent = TouchUtil.GetParentObject(Obj as DependencyObject);
                CanvasParent = parent as Canvas;
            }
        }
        /// <summary>
        /// 操作初始化方法。
        /// </summary>
        protected void InitTransformMatrix()
        {
            if (UIObj != null && CanvasParent != null)
            {
                if (!(UIObj.RenderTransform is MatrixTransform))
                {
                    // 對當前從左邊距和頂邊距從零開始
                    Point currP = CanvasParent.PointFromScreen(UIObj.PointToScreen(new Point(0, 0)));

                    // 求出當前預處理的初始化矩陣
                    double currAngle = 0;
                    double currMatrixScaleX = 1;
                    double currMatrixScaleY = 1;

                    if (UIObj.RenderTransform is RotateTransform)
                    {
                        currAngle = (UIObj.RenderTransform as RotateTransform).Angle;
                    }
                    else if (UIObj.RenderTransform is ScaleTransform)
                    {
                        currMatrixScaleX = (UIObj.RenderTransform as ScaleTransform).ScaleX;
                        currMatrixScaleY = (UIObj.RenderTransform as ScaleTransform).ScaleY;
                    }
                    else if (UIObj.RenderTransform is TransformGroup)
                    {
                        // Within a TransformGroup, the last rotate and the last scale found are
                        // the ones used. Other kinds of transform count only through the position
                        // captured above.
                        foreach (Transform item in (UIObj.RenderTransform as TransformGroup).Children)
                        {
                            if (item is RotateTransform)
                            {
                                currAngle = (item as RotateTransform).Angle;
                            }
                            else if (item is ScaleTransform)
                            {
                                currMatrixScaleX = (item as ScaleTransform).ScaleX;
                                currMatrixScaleY = (item as ScaleTransform).ScaleY;
                            }
                        }
                    }

                    // 使用初始化矩陣對原矩陣進行優化
                    Matrix currMatrix = new Matrix();
                    // The order is scale, then rotate, then translate, so the element is scaled
                    // and rotated around its top-left corner and then placed at currP.
                    currMatrix.Scale(currMatrixScaleX, currMatrixScaleY);
                    currMatrix.Rotate(currAngle);
                    currMatrix.Translate(currP.X, currP.Y);

                    // 解決和Canvas錨點不一致問題    and 解決非同一幀觸點數變化問題

                    // 總是左上角旋轉縮放
                    UIObj.RenderTransformOrigin = new Point(0.0, 0.0);
                    // 應用初始化矩陣
                    UIObj.RenderTransform = new MatrixTransform(currMatrix);
                }
                else
                {
                    UIObj.RenderTransformOrigin = new Point(0.0, 0.0);
                    double left = Canvas.GetLeft(UIObj);
                    double top = Canvas.GetTop(UIObj);
                    // An unset Canvas.Left or Canvas.Top reads as NaN and is treated as 0.
                    left = double.IsNaN(left) ? 0 : left;
                    top = double.IsNaN(top) ? 0 : top;
                    var matrix = UIObj.RenderTransform.Value;
                    matrix.Translate(left,top);
                    UIObj.RenderTransform = new MatrixTransform(matrix);
                }
                // 通過保存確保後續操作每一幀的UIObj對象不依賴Canvas坐標左邊距和Canvas的左邊距和頂邊距。
                Canvas.SetLeft(UIObj, 0);
                Canvas.SetTop(UIObj, 0);
            }
        }
        /// <summary>
        /// 操作執行方法。
        /// </summary>
        protected void BringToFront()
        {
            if (isBringToFront && CanvasParent != null)
            {
                // The search starts from 0, so negative ZIndex values are ignored: children at 0,
                // 3 and 2 put the element at 4. Each call goes one above the current top, so the
                // element's own value keeps climbing on repeated touches.
                int zIndex = 0;
                int i;
                foreach (UIElement item in CanvasParent.Children)
                {
                    i = (int)item.GetValue(Panel.ZIndexProperty);
                    if (zIndex < i)
                    {
                        zIndex = i;
                    }
                }
                UIObj.SetValue(Panel.ZIndexProperty, zIndex + 1);
            }
        }
    }
}
