/*
 * Gathers static helpers for the touch code: walking WPF element trees, a millisecond clock, small
 * geometry on points, vectors and matrices, re-anchoring an element's render transform on a new
 * origin, and mapping a movement vector to one of four or eight directions. The helpers keep no
 * state apart from the fixed base used by GetTimer. The direction helpers treat positive y as
 * downward, as on screen.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace RALNOLIO.Multitouch
{
    internal class TouchUtil
    {

        /// <summary>
        /// Fixed reference point for GetTimer, whose readings are milliseconds counted from it.
        /// </summary>
        internal static DateTime baseDateTime = new DateTime(2010, 2, 26);

        const double Epsilon = 1.53E-06;

        internal const double RADIAN2DEGREEFACTOR = 180.0 / Math.PI;
        #region Ancestor
        /// <summary>
        /// Starts from the child's parent, so an element is never its own ancestor, and returns
        /// false once the walk reaches a null parent.
        /// </summary>
        internal static bool IsAncestor(DependencyObject possibleParent, DependencyObject child)
        {
            for (DependencyObject node = GetParentObject(child); node != null; node = GetParentObject(node))
            {
                if (node == possibleParent)
                {
                    return true;
                }
            }

            return false;
        }

        // helper, built into framework4
        internal static DependencyObject GetParentObject(DependencyObject child)
        {
            // For a content element, prefers the content parent and falls back to the logical
            // Parent of a FrameworkContentElement. Any other object is asked for its visual
            // parent, so the walk can cross from content into visuals.
            if (child == null) return null;

            ContentElement ce = child as ContentElement;

            if(ce !=null )
            {
                DependencyObject parent = ContentOperations.GetParent(ce);

                if(parent !=null)
                {
                    return parent;
                }
                FrameworkContentElement fce = ce as FrameworkContentElement;

                if(fce ==null)
                {
                    return null;
                }else
                {
                    return fce.Parent;
                }

            }else
            {
                return VisualTreeHelper.GetParent(child);
            }
            
        }

        #endregion
        #region Utilities

        //Influences by the Timer Interval
        internal static long GetTimer()
        {
            // Uses local clock time, so readings jump if the system clock or time zone changes;
            // the cast drops fractions of a millisecond.
            return (long)DateTime.Now.Subtract(TouchUtil.baseDateTime).TotalMilliseconds;
        }

        /// <summary>
        /// The equality check covers equal infinities, whose difference would be NaN. For example,
        /// 1.0 and 1.000001 differ by 1E-06, which is under Epsilon, so they count as close.
        /// </summary>
        internal static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            double difference = value1 - value2;
            return (difference < Epsilon) && (difference > -Epsilon);
        }

        internal static Point Interpolate(Point pt1, Point pt2, double ratio)
        {
            // A ratio of 0 gives pt1, 1 gives pt2 and 0.5 the midpoint; values outside 0 to 1
            // extrapolate along the line.
            return new Point(pt1.X + (pt2.X - pt1.X) * ratio,
                             pt1.Y + (pt2.Y - pt1.Y) * ratio);
        }

        /// <summary>
        /// Assumes a rotation-plus-uniform-scale matrix, whose first row is (s cos, s sin), so
        /// the scale holds at any angle, ninety degrees too.
        /// </summary>
        internal static double CalMatrixScaleX(ref Matrix m, double radian)
        {
            // Example: scale 2 at 30 degrees gives M11 of about 1.732 and M12 of 1, and 1.732
            // times 0.866 plus 1 times 0.5 is 2.
            return Math.Abs(m.M11 * Math.Cos(radian) + m.M12 * Math.Sin(radian));
        }

        internal static double CalMatrixScaleY(ref Matrix m, double radian)
        {
            // Divides M22 by the cosine of the angle; for example, M22 of 2 at angle 0 gives 2.
            return Math.Abs(m.M22 / Math.Cos(radian));
        }

        internal static double CalMatrixAngle(ref Matrix m)
        {
            // The full range -PI to PI, so a rotation past ninety degrees keeps its quadrant.
            return Math.Atan2(m.M12, m.M11);
        }

        internal static bool RectContainPoint(Rect rc, Point pt)
        {
            // Edges are inclusive, so a point on the border counts as inside.
            return (((rc.Left <= pt.X) && (rc.Right >= pt.X)) && ((rc.Top <= pt.Y) && (rc.Bottom >= pt.Y)));
        }

        /// <summary>
        /// The first point where the segment from start along move crosses an edge of bound, or
        /// null when the segment crosses no edge.
        /// </summary>
        internal static Point? vectorCrossingRect(Point start, Vector move, Rect bound)
        {
            // For each edge line, finds the fraction t of move at which it is reached, keeps hits
            // with t from 0 to 1 that lie on the rectangle's side, and keeps the smallest t seen
            // so far.
            Point? crossing = null;
            double firstT = double.MaxValue;
            double[] edges = { bound.Left, bound.Right, bound.Top, bound.Bottom };
            for (int i = 0; i < edges.Length; i++)
            {
                // Edges 0 and 1 are vertical lines, 2 and 3 horizontal ones.
                bool isVertical = i < 2;
                double along = isVertical ? move.X : move.Y;
                if (along == 0)
                {
                    continue;
                }
                // Example: start (0,5), move (20,0) and bound spanning x 10 to 30 and y 0 to 10.
                // The left edge gives t 0.5 and point (10,5), the right edge's t of 1.5 is too
                // far, and the horizontal edges are skipped because move.Y is 0, so (10,5) is
                // returned.
                double t = (edges[i] - (isVertical ? start.X : start.Y)) / along;
                if (t < 0 || t > 1 || t >= firstT)
                {
                    continue;
                }
                Point pt = isVertical ? new Point(edges[i], start.Y + move.Y * t)
                                      : new Point(start.X + move.X * t, edges[i]);
                // The point lies on the edge's infinite line; this check keeps it only if it also
                // lies on the rectangle's side itself.
                if (RectContainPoint(bound, pt))
                {
                    firstT = t;
                    crossing = pt;
                }
            }
            return crossing;
        }


        private static double DotProduct(Vector v1, Vector v2)
        {
            return ((v1.X * v2.X) + (v1.Y * v2.Y));
        }
        internal static double RadianBetween(Vector v1, Vector v2)
        {
            // Vector is a struct, so normalising changes only these copies. The result is
            // unsigned, from 0 to PI, whichever order the vectors come in.
            v1.Normalize();
            v2.Normalize();

            double cosine = (v1.X * v2.X) + (v1.Y * v2.Y);

            // Rounding can push the dot product of unit vectors slightly beyond 1 or -1, where
            // Acos would give NaN.
            if (cosine > 1)
            {
                cosine = 1;
            }
            else if (cosine < -1)
            {
                cosine = -1;
            }

            return Math.Acos(cosine);
        }
        #endregion

        /// <summary>
        /// ConvertTransformOrigin treats a move to (0,0) and a move to another origin as separate
        /// cases, so the change goes through (0,0) first.
        /// </summary>
        internal static void ResetTransformOrigin(UIElement uiObj, Point transformOrigin)
        {
            TouchUtil.ConvertTransformOrigin(uiObj, new Point(0, 0));
            TouchUtil.ConvertTransformOrigin(uiObj, transformOrigin);
        }

        
        /// <summary>
        /// Does nothing when the origin is unchanged. Otherwise it reads the rotation and scale
        /// from the current matrix, finds where the element's top-left corner (0,0) lands when
        /// rotated and scaled about the origin in pixels, sets the new origin and shifts the matrix
        /// by that point. The shift is added when going back to (0,0) and subtracted when going to
        /// a new origin.
        /// </summary>
        private static void ConvertTransformOrigin(UIElement uiObj, Point transformOrigin)
        {
            double oldOriginX = uiObj.RenderTransformOrigin.X;
            double oldOriginY = uiObj.RenderTransformOrigin.Y;
            if ((oldOriginX == transformOrigin.X) && (oldOriginY == transformOrigin.Y))
            {
                return;
            }
            Matrix objMatrix = uiObj.RenderTransform.Value;
            double radian = TouchUtil.CalMatrixAngle(ref objMatrix);
            double ratioX = TouchUtil.CalMatrixScaleX(ref objMatrix, radian);
            // The Y scale is taken equal to the X scale, as for a uniform scale.
            double ratioY = ratioX;
            // The relative origin times the render size gives the origin in element pixels; for
            // example, (0.5,0.5) on a 200 by 100 element is (100,50).
            Point oOrigin = new Point(transformOrigin.X * uiObj.RenderSize.Width, transformOrigin.Y * uiObj.RenderSize.Height);
            Point outPoint = new Point(0, 0);
            double sign = -1;
            if ((transformOrigin.X == 0) && (transformOrigin.Y == 0))
            {
                oOrigin = new Point(oldOriginX * uiObj.RenderSize.Width, oldOriginY * uiObj.RenderSize.Height);
                sign = 1;
            }

            TouchUtil.TransformPointAroundPoint(oOrigin, radian, ratioX, ratioY, ref outPoint);
            uiObj.RenderTransformOrigin = new Point(transformOrigin.X, transformOrigin.Y);
            objMatrix.Translate(outPoint.X * sign, outPoint.Y * sign);
            uiObj.RenderTransform = new MatrixTransform(objMatrix);
        }

        /// <summary>
        /// Rotates outPt about centerPt by rotateRadian and scales its offset by the given ratios,
        /// writing the result back into outPt. Example: centre (0,0), outPt (1,0), a quarter turn
        /// and scale 2 give about (0,2).
        /// </summary>
        internal static void TransformPointAroundPoint(Point centerPt, double rotateRadian, double scaleRatioX, double scaleRatioY, ref Point outPt)
        {
            double r = Point.Subtract(outPt, centerPt).Length;
            double th = Math.Atan2(outPt.Y - centerPt.Y, outPt.X - centerPt.X);


            double newX = r * Math.Cos(th + rotateRadian);
            outPt.X = centerPt.X + newX * scaleRatioX;
            double newY = r * Math.Sin(th + rotateRadian);
            outPt.Y = newY * scaleRatioY + centerPt.Y;
        }

        /// <summary>
        /// 上下左右4方向临近判断
        /// </summary>
        /// <param name="vect"></param>
        /// <returns></returns>
        public static Direction Cal4Direction(Vector vect)
        {
            Direction[]  directionList = new Direction[]{ Direction.UP,Direction.DOWN,Direction.LEFT,Direction.RIGHT};
            
            Direction dir = directionList[0];

            // Ties where both components have the same size take the horizontal branch, and a zero
            // vector comes out LEFT. Positive Y is DOWN; for example, (3,-5) gives UP.
            if (Math.Abs(vect.Y) > Math.Abs(vect.X))
            {
                dir = vect.Y > 0 ? directionList[1] : directionList[0];
            }
            else
            {
                dir = vect.X > 0 ? directionList[3] : directionList[2];
            }

            return dir;
        }

        /// <summary>
        /// 上下左右+4个角落临近判断
        /// </summary>
        /// <param name="vect"></param>
        /// <returns></returns>
        public static Direction Cal8Direction(Vector vect)
        {
            // Each sector is 45 degrees wide, centred on the axes and diagonals, and the range
            // beyond 157.5 in either direction is LEFT.
            double degree = Math.Atan2(vect.Y, vect.X) * RADIAN2DEGREEFACTOR;
            // Atan2 returns 0 for a zero vector, so it maps to RIGHT. Example: (1,1) is 45
            // degrees, DOWNRIGHT, and (-1,-1) is -135 degrees, UPLEFT.
            Direction dir = Direction.UP;
            if (degree > -22.5 && degree <= 22.5)
            {
                dir = Direction.RIGHT;
            }
            else if (degree > 22.5 && degree <= (22.5 + 45.0))
            {
                dir = Direction.DOWNRIGHT;
            }
            else if (degree > (22.5 + 45.0) && degree <= (22.5 + 90.0))
            {
                dir = Direction.DOWN;
            }
            else if (degree > (22.5 + 90.0) && degree <= (22.5 + 135.0))
            {
                dir = Direction.DOWNLEFT;
            }
            else if (degree > -(22.5 + 45.0) && degree <= -22.5)
            {
                dir = Direction.UPRIGHT;
            }
            else if (degree > -(22.5 + 90.0) && degree <= -(22.5 + 45.0))
            {
                dir = Direction.UP;
            }
            else if (degree > -(22.5 + 135.0) && degree <= -(22.5 + 90.0))
            {
                dir = Direction.UPLEFT;
            }
            else
            {
                dir = Direction.LEFT;
            }

            return dir;

        }
             
    }
}
