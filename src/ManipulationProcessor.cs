/*
 * Computes drag, scale and rotation amounts from the paired blob lists. One finger gives a plain
 * translation of its center. With more fingers, each finger is measured against the centroid of
 * all fingers as a two-point pair, and the accepted pairs are averaged.
 */
using System.Windows;
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 基本操作處理器，實現DSRProcessor，根據單點或多點計算動量。
    /// </summary>
    public class ManipulationProcessor : DSRProcessor
    {
        /// <summary>
        /// 創建一個通用拖拉旋轉縮放處理器。
        /// </summary>
        public ManipulationProcessor(BaseGesture ges) : base(ges) { }
        /// <summary>
        /// 計算當前幀的動量數值。
        /// </summary>
        protected override void Calculate(Collection<BlobInfo> lastValidBlobs, Collection<BlobInfo> currValidBlobs, int len)
        {
            BlobInfo point;
            BlobInfo lastPoint;
            if (len == 1)
            {
                point = currValidBlobs[0];
                lastPoint = lastValidBlobs[0];

                CalculateSingleManipulation(point.Center, lastPoint.Center);
            }
            else
            {
                int i;
                // 先求出所有點的中心
                Point currCenter = new Point();
                Point lastCenter = new Point();
                for (i = 0; i < len; i++)
                {
                    point = currValidBlobs[i];
                    lastPoint = lastValidBlobs[i];

                    // The centroids for this frame and the last are averaged from each blob's X
                    // and Y.
                    currCenter.X += point.X;
                    currCenter.Y += point.Y;

                    lastCenter.X += lastPoint.X;
                    lastCenter.Y += lastPoint.Y;
                }
                currCenter.X /= len;
                currCenter.Y /= len;
                lastCenter.X /= len;
                lastCenter.Y /= len;

                // 對每個點進行操作
                int currLen = 0;
                Vector currTranslateVelocity = new Vector();
                double currAngleVelocity = 0;
                double currScaleVelocity = 0;
                for (i = 0; i < len; i++)
                {
                    point = currValidBlobs[i];
                    lastPoint = lastValidBlobs[i];
                    // isValidFrame is reset before each pair because CalculateDualManipulation
                    // sets it only when it accepts the pair, which is how a rejected pair is
                    // detected. Each accepted call overwrites the shared velocity fields, so they
                    // are added to the running sums right after.
                    isValidFrame = false;
                    CalculateDualManipulation(currCenter, lastCenter,
                        point.Center, lastPoint.Center);

                    if (isValidFrame)
                    {
                        currLen++;
                        currTranslateVelocity.X += _translateVelocity.X;
                        currTranslateVelocity.Y += _translateVelocity.Y;

                        currAngleVelocity += angleVelocity;
                        currScaleVelocity += scaleVelocity;
                    }
                }
                // Only accepted pairs are averaged. With three fingers, where one turns more than
                // 30 degrees around the centroid, currLen is 2. If no pair is accepted, the
                // amounts stay at the zeros set by process and the frame stays invalid.
                if (currLen > 0)
                {
                    _translateVelocity.X = currTranslateVelocity.X / currLen;
                    _translateVelocity.Y = currTranslateVelocity.Y / currLen;

                    angleVelocity = currAngleVelocity / currLen;
                    scaleVelocity = currScaleVelocity / currLen;

                    this.lastCenter = currCenter;

                    isValidFrame = true;
                }
            }
        }
    }
}
