/*
 * Turns two consecutive frames of touch blobs into translation, scale and rotation deltas.
 * Calculate matches current blobs by ID to the copies kept from the previous frame. It splits each
 * frame's matched blobs into a main cluster and the rest, using GroupBlobs for three or more blobs
 * and a fixed split for one or two. It then treats them either as one moving group or as two
 * opposing points at the cluster centers. Results sit in read-only properties that are reset at
 * the start of every Calculate, and Init must run first because it binds the manager's blob
 * collection and clears the per-ID history.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;

namespace RALNOLIO.Multitouch
{

    public class GroupManipulationProcessor
    {
        /// <summary>
        /// Grouping distances are in the same units as blob centers: GroupBlobs starts from 400,
        /// never searches below 120 and gives up after more than 6 adjustments.
        /// </summary>
        private const double MIN_GROUPING_DISTANCE_THRESHOLD = 120;
        private const double DEFAULT_GROUPING_DISTANCE = 400;
        private const uint MAX_GROUPING_RECURSIVE = 6;
        /// <summary>
        /// Per-frame line turns larger than 45 degrees, after allowing for a swapped pairing, are
        /// rejected in CalculateDualManipulation.
        /// </summary>
        private const double ANGLE_THRESHOLD = Math.PI * 0.25;
        /// <summary>
        /// A pivot is detected when one point has moved more than 10 units since the last snapshot
        /// and the other hasn't; snapshots refresh on every 60th frame ID.
        /// </summary>
        private const int PAUSE_FRAME_INTERVAL = 60;
        private const int PAUSE_DISTANCE_THRESHOLD = 10;

        /// <summary>
        /// Threshold that GroupBlobs starts from; it is carried between calls so each search begins
        /// at the value the previous search stored.
        /// </summary>
        private double _lastValidGroupingDist;

        private ManipulationType _operationMode;

        private BaseGesture _gesture;
        private Collection<BlobInfo> _blobs;
        /// <summary>
        /// Previous frame's blob copies, indexed directly by blob ID, so IDs must lie in 0..32.
        /// </summary>
        private BlobInfo[] _lastBlobs;
        private double _angleVelocity;
        private double _scaleVelocity;
        private Vector _translateVelocity;
        private Point? _lastCenter;
        private Point? _rotateCenter;
        private bool _isValidCalculation;

        /// <summary>
        /// Snapshot positions of the two centers, used by CalculateRotateCenter to tell a resting
        /// finger from a moving one.
        /// </summary>
        private Point? intervalPoint0 = null;
        private Point? intervalPoint1 = null;
        private bool isPoint0Moving = false;
        private bool isPoint1Moving = false;

        public double AngleVelocity
        {
            get { return _angleVelocity; }
        }

        public double ScaleVelocity
        {
            get { return _scaleVelocity; }
        }

        public Vector TranslateVelocity
        {
            get { return _translateVelocity; }
        }

        public Point? LastCenter
        {
            get { return _lastCenter; }
        }

        public Point? RotateCenter
        {
            get { return _rotateCenter; }
        }

        public ManipulationType OperationMode
        {
            get { return _operationMode; }
        }

        public bool IsValidCalculation
        {
            get { return _isValidCalculation; }
        }

        public GroupManipulationProcessor(BaseGesture ges)
        {
            _gesture = ges;
            _translateVelocity = new Vector();
            _lastBlobs = new BlobInfo[33];
        }

        public void Init()
        {
            // Holds a reference to the manager's live collection, so later Calculate calls see its
            // current contents without rebinding.
            _blobs = _gesture.Manager.Blobs;

            _lastCenter = null;
            _rotateCenter = null;
            intervalPoint0 = null;
            intervalPoint1 = null;
            _lastValidGroupingDist = DEFAULT_GROUPING_DISTANCE;

            // With the history cleared, the next Calculate finds no matches and only records the
            // blobs it sees.
            for (int i = 0; i < _lastBlobs.Length; i++)
            {
                _lastBlobs[i] = null;
            }
        }

        public void Calculate(long frameID)
        {
            int c = _blobs.Count();
            BlobInfo b;

            // Outputs are cleared first, so any path that finds no usable match leaves
            // IsValidCalculation false and every velocity zero.
            _isValidCalculation = false;
            _operationMode = ManipulationType.OPERATION_NONE;

            _angleVelocity = _translateVelocity.X = _translateVelocity.Y = 0;
            _scaleVelocity = 0;
            _rotateCenter = null;

            if (_lastBlobs.Count() > 0)
            {
                Collection<BlobInfo> fBlobs = new Collection<BlobInfo>();

                // First check whether outOfDate blob exist in current frame
                for (int i = 0; i < c; i++)
                {
                    b = _blobs[i];
                    // Only blobs seen in the previous frame can produce a delta; new touches are
                    // just recorded at the end.
                    if (_lastBlobs[b.ID] != null)
                    {
                        fBlobs.Add(b);
                    }
                }

                int cc = fBlobs.Count();
                if (cc > 0)
                {
                    Collection<int> currGroups;
                    Collection<int> lastGroups;

                    Collection<BlobInfo> fLastBlobs = new Collection<BlobInfo>();
                    // fLastBlobs is built in the same order as fBlobs, so index k refers to the
                    // same touch in both lists and the two groupings line up position by position.
                    for (int i = 0; i < cc; i++)
                    {
                        b = fBlobs[i];
                        if (_lastBlobs[b.ID] != null)
                        {
                            fLastBlobs.Add(_lastBlobs[b.ID]);
                        }
                    }

                    switch (cc)
                    {
                        // With one or two blobs the split is fixed and blob 0 alone forms the
                        // group. Two blobs therefore give group {0} and ungrouped {1}, while a
                        // single blob is one complete group.
                        case 1:
                        case 2:
                            currGroups = new Collection<int>();
                            currGroups.Add(0);
                            break;

                        default:
                            currGroups = GroupBlobs(fBlobs);
                            break;
                    }


                    int cl = fLastBlobs.Count();
                    switch (cl)
                    {
                        case 1:
                        case 2:
                            lastGroups = new Collection<int>();
                            lastGroups.Add(0);
                            break;

                        default:
                            lastGroups = GroupBlobs(fLastBlobs);
                            break;
                    }

                    Point ptCenter = CalculateCenter(currGroups, fBlobs);
                    Point lastCenter = CalculateCenter(lastGroups, fLastBlobs);

                    // A group smaller than the blob count means the frame split into two sides,
                    // and dual manipulation runs only if the previous frame split as well. A split
                    // in just one of the two frames produces no result. For example, two fingers
                    // give a group of size 1 against 2 blobs in both frames, with centers at blob
                    // 0 and blob 1.
                    if (currGroups.Count < cc)
                    {
                        if (lastGroups.Count() < fLastBlobs.Count())
                        {
                            Point ugPt = GetUngroupCenter(currGroups, fBlobs);
                            Point lastUgPt = GetUngroupCenter(lastGroups, fLastBlobs);

                            CalculateDualManipulation(ptCenter, lastCenter, ugPt, lastUgPt);
                            CalculateRotateCenter(ptCenter, lastCenter, ugPt, lastUgPt, frameID);
                        }
                    }
                    else if (lastGroups.Count() >= fLastBlobs.Count())
                    {
                        // Calculate scale factor
                        if (currGroups.Count() > 1 && lastGroups.Count() > 1)
                        {
                            // Scale comes from the ratio of bounding-box sizes; for example, 88
                            // now over 80 before gives 0.1. It is only computed when the group
                            // holds more than one blob in both frames.
                            double lastSize = CalculateSize(lastGroups, fLastBlobs);
                            double curSize = CalculateSize(currGroups, fBlobs);
                            _scaleVelocity = curSize / lastSize - 1;
                        }

                        // Translation is the shift of the group's mean center; a single touch ends
                        // up here because its group already holds every blob.
                        CalculateSingleManipulation(ptCenter, lastCenter);
                    }
                }
            }

            // Update lastBlobs
            for (int i = 0; i < c; i++)
            {
                // Every current blob is stored by ID before pruning, so a touch that appears this
                // frame can be matched next frame.
                b = _blobs[i];
                _lastBlobs[b.ID] = b.Clone();
            }

            int tc = _lastBlobs.Count();
            for (int i = 0; i < tc; i++)
            {
                // Slots whose index is not among the manager's active TouchIDs are cleared, which
                // drops lifted touches so a reused ID does not match stale data.
                if (_gesture.Manager.TouchIDs.IndexOf(i) < 0)
                {
                    _lastBlobs[i] = null;
                }
            }
        }

        private void CalculateRotateCenter(Point pt0, Point lastPt0, Point pt1, Point lastPt1, long frameID)
        {
            // The first call after Init only takes the snapshot, so no pivot is reported before
            // the next frame.
            if (!intervalPoint0.HasValue || !intervalPoint1.HasValue)
            {
                intervalPoint0 = lastPt0;
                intervalPoint1 = lastPt1;
                return;
            }
            isPoint0Moving = Point.Subtract(pt0, intervalPoint0.Value).Length > PAUSE_DISTANCE_THRESHOLD;
            isPoint1Moving = Point.Subtract(pt1, intervalPoint1.Value).Length > PAUSE_DISTANCE_THRESHOLD;
            // A pivot exists only when exactly one side moved beyond 10 units; for example, pt0
            // moving 25 while pt1 moves 3 makes pt1 the rotate center. When both move or both
            // rest, RotateCenter stays null.
            if (isPoint0Moving != isPoint1Moving)
            {
                _rotateCenter = isPoint0Moving ? pt1 : pt0;
            }

            // Snapshots refresh only when frameID is a multiple of 60, so movement is measured
            // against a position up to 59 frames old.
            if (frameID % PAUSE_FRAME_INTERVAL == 0)
            {
                intervalPoint0 = pt0;
                intervalPoint1 = pt1;
            }
        }

        private void CalculateSingleManipulation(Point ct, Point lastCt)
        {
            _translateVelocity.X = ct.X - lastCt.X;
            _translateVelocity.Y = ct.Y - lastCt.Y;
            _lastCenter = ct;

            _operationMode = ManipulationType.OPERATION_SINGLE;
            _isValidCalculation = true;
        }

        private void CalculateDualManipulation(Point pt0, Point lastPt0,
                                                Point pt1, Point lastPt1)
        {
            // Both difference vectors list their components in the same order, so the angle
            // between them equals the angle between the two lines joining the points.
            Vector a = new Vector(pt0.Y - pt1.Y, pt0.X - pt1.X);
            Vector b = new Vector(lastPt0.Y - lastPt1.Y, lastPt0.X - lastPt1.X);

            double angle = TouchUtil.RadianBetween(a, b);
            // A line has no direction, so a turn of angle and a turn of PI minus angle describe
            // the same line, and the smaller one is taken as the rotation. For example, 170
            // degrees becomes 10 degrees. Because angle then exceeds its complement, the previous
            // points are swapped so pt0 is compared with the previous point at the same end of the
            // line.
            double angle1 = Math.PI - angle;
            double sAngle = Math.Min(angle, angle1);
            Point tmp;

            if (sAngle > ANGLE_THRESHOLD)
            {
                // A rejected turn leaves every output at its reset value and IsValidCalculation
                // false.
                return;
            }
            else if (angle > angle1)
            {
                tmp = lastPt0;
                lastPt0 = lastPt1;
                lastPt1 = tmp;
            }
            // Translation follows the midpoint of the two points, which the swap above does not
            // change.
            Point ct = TouchUtil.Interpolate(pt0, pt1, 0.5);
            Point lastCt = TouchUtil.Interpolate(lastPt0, lastPt1, 0.5);

            _translateVelocity.X = ct.X - lastCt.X;
            _translateVelocity.Y = ct.Y - lastCt.Y;

            double curLength, lastLength, scale, aCurAngle, aLastAngle;
            bool posAngle = false;

            Vector lastLine = Point.Subtract(lastPt0, lastPt1);
            lastLength = lastLine.Length;

            Vector curLine = Point.Subtract(pt0, pt1);
            curLength = curLine.Length;
            // Scale is the ratio of the point distances; 150 now against 100 before gives
            // ScaleVelocity 0.5, and a previous distance of zero divides by zero.
            scale = curLength / lastLength;
            _scaleVelocity = scale - 1;

            // The sign of the turn comes from pt0's bearing around the midpoint before and after.
            // A difference beyond ±PI crossed the Atan2 seam and is read the other way: a current
            // bearing of 3.0 against a previous -3.0 differs by 6.0 and counts as a negative turn.
            aCurAngle = Math.Atan2(pt0.Y - ct.Y, pt0.X - ct.X);
            aLastAngle = Math.Atan2(lastPt0.Y - lastCt.Y, lastPt0.X - lastCt.X);

            if (aCurAngle - aLastAngle > Math.PI)
            {
                posAngle = false;
            }
            else if (aCurAngle - aLastAngle < -Math.PI)
            {
                posAngle = true;
            }
            else
            {
                //判断以pt0为基准点顺逆时针旋转
                posAngle = aCurAngle > aLastAngle;
            }
            // The magnitude is sAngle, the smaller line angle computed above; only the sign comes
            // from the bearing comparison.
            _angleVelocity = posAngle ? sAngle : -sAngle;

            _lastCenter = ct;

            _operationMode = ManipulationType.OPERATION_DUAL;
            _isValidCalculation = true;
        }

        private Point GetUngroupCenter(Collection<int> group, Collection<BlobInfo> blobs)
        {
            // Collects the indices in blobs that the group does not list; the center of that
            // remainder is the second point of a dual manipulation.
            int c = blobs.Count();
            Collection<int> ungroup = new Collection<int>();

            for (int i = 0; i < c; i++)
            {
                if (group.IndexOf(i) < 0)
                {
                    ungroup.Add(i);
                }
            }

            return CalculateCenter(ungroup, blobs);
        }

        private double CalculateSize(Collection<int> group, Collection<BlobInfo> blobs)
        {
            // Spans the bounding box of all blob extents in blobs, taking each center plus or
            // minus half its width or height. It returns the mean of the box's width and height,
            // so a 100 by 60 box gives 80.
            int c = blobs.Count();
            double minX = 100000;
            double minY = 100000;
            double maxX = 0;
            double maxY = 0;

            for (int i = 0; i < c; i++)
            {
                BlobInfo b = blobs[i];

                if (b.X + b.Width / 2 > maxX)
                {
                    maxX = b.X + b.Width / 2;
                }

                if (b.Y + b.Height / 2 > maxY)
                {
                    maxY = b.Y + b.Height / 2;
                }

                if (b.X - b.Width / 2 < minX)
                {
                    minX = b.X - b.Width / 2;
                }

                if (b.Y - b.Height / 2 < minY)
                {
                    minY = b.Y - b.Height / 2;
                }
            }

            return ((maxX - minX) + (maxY - minY)) / 2;
        }

        private Point CalculateCenter(Collection<int> group, Collection<BlobInfo> blobs)
        {
            // Averages the centers of the blobs at the listed indices; an empty group divides by
            // zero and yields NaN coordinates.
            Point p = new Point(0, 0);
            int len = group.Count();

            for (int i = 0; i < len; i++)
            {
                BlobInfo b = blobs[group[i]];
                p.X += b.X;
                p.Y += b.Y;
            }

            p.X /= len;
            p.Y /= len;

            return p;
        }

        /// <summary>
        /// Searches for a distance at which the blobs form exactly two clusters, or one cluster at
        /// the minimum distance. More than two clusters raise the threshold, by doubling or halfway
        /// back toward a larger earlier value. A single cluster lowers it, by halving or halfway
        /// toward a smaller earlier value, but never below 120. For example, from 400 one cluster
        /// moves the threshold to 200, one cluster again halves it to 100, clamped to 120, and one
        /// cluster at 120 stops. Returns the first cluster's indices.
        /// </summary>
        private Collection<int> GroupBlobs(Collection<BlobInfo> blobs)
        {
            Collection<int> group;
            Collection<int> ungroup;
            double threshold = _lastValidGroupingDist;
            double prevThresh = 0;
            double midThresh;
            uint recursiveCount = 0;

            while (true)
            {
                ungroup = new Collection<int>();
                for (int j = 0; j < blobs.Count(); j++)
                {
                    ungroup.Add(j);
                }

                // ClusterPoints removes the members it takes from ungroup, so after this call
                // ungroup holds only the blobs outside the first cluster.
                group = ClusterPoints(ungroup, threshold, blobs);
                if (ungroup.Count() > 0)
                {
                    // This second cluster's list is discarded; only whether it absorbed all
                    // remaining blobs matters.
                    ClusterPoints(ungroup, threshold, blobs);
                    if (ungroup.Count() == 0)
                    {
                        break;
                    }
                    else
                    {
                        midThresh = threshold;
                        if (prevThresh > threshold)
                        {
                            threshold = (threshold + prevThresh) / 2;
                        }
                        else
                        {
                            threshold *= 2;
                        }
                        prevThresh = midThresh;
                    }
                }
                else
                {

                    if (threshold <= MIN_GROUPING_DISTANCE_THRESHOLD)
                    {
                        break; // found the init min threshold
                    }
                    else
                    {
                        midThresh = threshold;
                        if (prevThresh < threshold)
                        {
                            threshold = (threshold + prevThresh) / 2;
                        }
                        else
                        {
                            threshold /= 2;
                        }
                        if (threshold < MIN_GROUPING_DISTANCE_THRESHOLD)
                        {
                            threshold = MIN_GROUPING_DISTANCE_THRESHOLD;
                        }
                        prevThresh = midThresh;
                    }
                }

                recursiveCount++;
                // After more than 6 adjustments the search stops with the last attempt's cluster,
                // and the next search restarts from 400.
                if (recursiveCount > MAX_GROUPING_RECURSIVE)
                {
                    _lastValidGroupingDist = DEFAULT_GROUPING_DISTANCE;
                    break;
                }
                // Storing the adjusted threshold lets the next call start its search there.
                _lastValidGroupingDist = threshold;
            }
            return group;
        }

        /// <summary>
        /// Grows a cluster from ungroup[0], repeatedly adding any remaining blob whose center lies
        /// strictly closer than threshold to any member, until a pass adds nothing. It removes the
        /// taken indices from the caller's ungroup list, which GroupBlobs relies on, and requires
        /// that list to be non-empty.
        /// </summary>
        private Collection<int> ClusterPoints(Collection<int> ungroup, double threshold,
                                            Collection<BlobInfo> blobs)
        {
            int prevGroupCount;
            Collection<int> group = new Collection<int>();

            group.Add(ungroup[0]);
            ungroup.RemoveAt(0);

            int prevUnGCount;
            do
            {
                prevUnGCount = ungroup.Count();
                do
                {
                    int i = 0;
                    prevGroupCount = group.Count();

                    // Find the point who meets the threshold and add it to the group
                    for (int j = ungroup.Count() - 1; j >= 0; j--)
                    {
                        BlobInfo ungrPt = blobs[ungroup[j]];

                        for (i = 0; i < group.Count(); i++)
                        {
                            BlobInfo blob = blobs[group[i]];

                            if (Point.Subtract(ungrPt.Center, blob.Center).Length < threshold)
                            {
                                group.Add(ungroup[j]);
                                ungroup.RemoveAt(j);
                                break;
                            }
                        }
                    }

                } while (group.Count() > prevGroupCount);

            } while (ungroup.Count() < prevUnGCount);

            return group;
        }
    }
}
