/*
 * Checks the manipulation helpers: where a move leaves a rectangle, how Smoothor and the drag
 * smoothors delay and ramp their input, reading angle and scale back from a matrix, how DSRInertia
 * picks a start from recent frames and decays it, and the 8-way direction and angle between
 * vectors. Each test builds its inputs directly and compares results exactly or to a set number of
 * decimal places.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Xunit;

namespace RALNOLIO.Multitouch.Tests
{
    public class ManipulatorMathTests
    {
        /// <summary>
        /// The theory cases use this rectangle's edges at x 0 and 100 and y 0 and 50.
        /// </summary>
        static readonly Rect Bound = new Rect(0, 0, 100, 50);

        /// <summary>
        /// Worked example: (50,25) moving (100,20) reaches x 100 halfway along the vector, where y
        /// is 25 + 10 = 35. In the corner case, both x and y need 10 of their 40 to reach 100 and
        /// 50, so both edges are hit at the same point.
        /// </summary>
        [Theory]
        [InlineData(50, 25, -100, 0, 0, 25)]      // left edge
        [InlineData(50, 25, 100, 20, 100, 35)]    // right edge
        [InlineData(50, 25, 10, -50, 55, 0)]      // top edge
        [InlineData(50, 25, -20, 50, 40, 50)]     // bottom edge
        [InlineData(90, 40, 40, 40, 100, 50)]     // the corner, through both edges at once
        public void VectorCrossingRect_GivesThePointWhereTheMoveLeaves(double x, double y, double dx, double dy, double crossX, double crossY)
        {
            Point? cross = TouchUtil.vectorCrossingRect(new Point(x, y), new Vector(dx, dy), Bound);

            Assert.Equal(new Point(crossX, crossY), cross);
        }

        [Fact]
        public void VectorCrossingRect_IsNullForAMoveThatCrossesNoEdge()
        {
            // The first move ends at (60,35), still inside. The second starts outside at x 150 and
            // moves away from the rectangle.
            Assert.Null(TouchUtil.vectorCrossingRect(new Point(50, 25), new Vector(10, 10), Bound));
            Assert.Null(TouchUtil.vectorCrossingRect(new Point(150, 25), new Vector(10, 0), Bound));
        }

        [Fact]
        public void Smoothor_ReplaysItsInputAsEvenRamps()
        {
            var smoothor = new Smoothor();
            smoothor.init(0);
            var output = new double[200];
            for (int i = 0; i < 200; i++)
            {
                // The input climbs by 10 per call, and the output is read after each call.
                smoothor.smooth(i * 10);
                output[i] = smoothor.currValue;
            }

            // Five samples of delay, then 10..50 replayed as the ramp 10, 18, 26, 34, 42.
            Assert.Equal(new double[] { 0, 0, 0, 0, 0, 10, 18, 26, 34, 42 }, output.Take(10));
            // Each cycle starts four samples behind its input, at the first cycle as after the
            // fortieth: the lag does not grow.
            Assert.Equal(40, 50 - output[5]);
            Assert.Equal(40, 1950 - output[195]);
        }

        [Fact]
        public void Smoothor_InitForgetsWhatCameBefore()
        {
            var smoothor = new Smoothor();
            // Eight samples are fed before any init, so the smoothor holds history for init to
            // clear.
            for (int i = 0; i < 8; i++)
            {
                smoothor.smooth(i * 10);
            }

            smoothor.init(5);
            Assert.Equal(5, smoothor.currValue);
            smoothor.smooth(100);
            // Right after init, a single input comes out unchanged, with no earlier samples
            // replayed.
            Assert.Equal(100, smoothor.currValue);
        }

        /// <summary>
        /// The smallest IDragScaleRotate with settable properties, so the smoothors can write their
        /// results back onto it.
        /// </summary>
        class Velocities : IDragScaleRotate
        {
            public Vector translateVelocity { get; set; }
            public double scaleVelocity { get; set; }
            public double angleVelocity { get; set; }
        }

        [Fact]
        public void Smoothors_WriteTheSmoothedTranslationBackOntoTheProcessor()
        {
            var dsr = new DSRSmoothor();
            var dr = new DRSmoothor();
            dsr.Init();
            dr.Init();
            var a = new Velocities();
            var b = new Velocities();
            for (int i = 0; i < 6; i++)
            {
                // Both smoothors get the same inputs. The asserts below read the values each one
                // wrote back into its own object.
                a.translateVelocity = b.translateVelocity = new Vector(i * 10, i * 20);
                a.angleVelocity = b.angleVelocity = i * 10;
                dsr.smooth(a);
                dr.smooth(b);
            }

            // The sixth input, (50, 100), comes out as the start of the next ramp, (10, 20).
            Assert.Equal(new Vector(10, 20), a.translateVelocity);
            Assert.Equal(10, a.angleVelocity);
            Assert.Equal(new Vector(10, 20), b.translateVelocity);
        }

        [Theory]
        [InlineData(90)]
        [InlineData(120)]
        public void CalMatrixAngleAndScaleX_ReadAnyRotationOfAUniformScale(double degrees)
        {
            var m = new Matrix(1, 0, 0, 1, 0, 0);
            m.Scale(2, 2);
            m.Rotate(degrees);
            // 120 degrees gives a negative M11, past a quarter turn. At 90 degrees, M11 is set to
            // exactly zero to cover a zero cosine.
            if (degrees == 90)
            {
                m.M11 = 0;    // as a transform built by hand holds it
            }

            // The matrix goes by ref. The angle found here is passed on to read the scale.
            double radian = TouchUtil.CalMatrixAngle(ref m);

            Assert.Equal(degrees * Math.PI / 180, radian, 10);
            Assert.Equal(2, TouchUtil.CalMatrixScaleX(ref m, radian), 10);
        }

        [Fact]
        public void DSRInertia_SingleDragStartsFromTheLargestMoveAndDampsUntilItStops()
        {
            var inertia = new DSRInertia();
            inertia.Init();
            // Samples at frames 10 to 12 with a count of 1. The asserts expect the largest move,
            // (5,0), as the start, not the latest one, (2,0).
            inertia.updateFrame(10, new Vector(1, 0), 0, 0, 1);
            inertia.updateFrame(11, new Vector(5, 0), 0, 0, 1);
            inertia.updateFrame(12, new Vector(2, 0), 0, 0, 1);

            inertia.calculateFrame(13);
            Assert.True(inertia.isValidFrame);
            Assert.Equal(new Vector(5, 0), inertia.translate);

            // 5 * 0.9^n falls under the stop threshold of 1 at n = 16.
            int frames = 0;
            double expected = 5;
            // Each later frame multiplies translate by 0.9. The move at n = 15 is 5 × 0.9^15 ≈
            // 1.03, still valid. The move at n = 16 is ≈ 0.93, invalid. So frames 14 to 28 are
            // counted, 15 in all.
            for (long frame = 14; ; frame++)
            {
                inertia.calculateFrame(frame);
                expected *= 0.9;
                Assert.Equal(expected, inertia.translate.X, 10);
                if (!inertia.isValidFrame)
                {
                    break;
                }
                frames++;
            }
            Assert.Equal(15, frames);
        }

        [Fact]
        public void DSRInertia_MultiTouchStartsFromTheSmallestMoveAndTheAverageScaleAndRotation()
        {
            var inertia = new DSRInertia();
            inertia.Init();
            // With counts of 2 in the samples, the start move is the smallest, (1,0). Scale is the
            // mean of 0.1, 0.3 and 0.2, which is 0.2. Rotate is the mean of 0.02, 0.04 and 0.06,
            // which is 0.04.
            inertia.updateFrame(10, new Vector(3, 0), 0.1, 0.02, 2);
            inertia.updateFrame(11, new Vector(1, 0), 0.3, 0.04, 2);
            inertia.updateFrame(12, new Vector(2, 0), 0.2, 0.06, 1);

            inertia.calculateFrame(13);

            Assert.True(inertia.isValidFrame);
            Assert.Equal(new Vector(1, 0), inertia.translate);
            Assert.Equal(0.2, inertia.scale, 10);
            Assert.Equal(0.04, inertia.rotate, 10);
        }

        [Fact]
        public void DSRInertia_StartsNothingMoreThanFourFramesAfterTheLastSample()
        {
            var onTime = new DSRInertia();
            onTime.Init();
            onTime.updateFrame(10, new Vector(5, 0), 0, 0, 1);
            // The last sample is at frame 10. Frame 14 is four frames later and still starts
            // inertia, while frame 15 is five frames later and does not.
            onTime.calculateFrame(14);
            Assert.True(onTime.isValidFrame);

            var late = new DSRInertia();
            late.Init();
            late.updateFrame(10, new Vector(5, 0), 0, 0, 1);
            late.calculateFrame(15);
            Assert.False(late.isValidFrame);
            Assert.Equal(new Vector(0, 0), late.translate);
        }

        /// <summary>
        /// Positive y is down, so (1,1) is DOWNRIGHT. Each sector spans 22.5 degrees either side of
        /// its axis: atan(0.4) is 21.8 degrees, which stays RIGHT, and atan(0.42) is 22.8 degrees,
        /// which does not. LEFT covers both sides of ±180 degrees.
        /// </summary>
        [Theory]
        [InlineData(1, 0, Direction.RIGHT)]
        [InlineData(1, 1, Direction.DOWNRIGHT)]
        [InlineData(0, 1, Direction.DOWN)]
        [InlineData(-1, 1, Direction.DOWNLEFT)]
        [InlineData(1, -1, Direction.UPRIGHT)]
        [InlineData(0, -1, Direction.UP)]
        [InlineData(-1, -1, Direction.UPLEFT)]
        [InlineData(-1, 0, Direction.LEFT)]
        [InlineData(-1, 0.01, Direction.LEFT)]    // just under +180 degrees
        [InlineData(-1, -0.01, Direction.LEFT)]   // just over -180 degrees
        [InlineData(1, 0.4, Direction.RIGHT)]     // 21.8 degrees, inside RIGHT's sector
        [InlineData(1, 0.42, Direction.DOWNRIGHT)] // 22.8 degrees, past it
        public void Cal8Direction_PicksTheFortyFiveDegreeSector(double x, double y, Direction direction)
        {
            Assert.Equal(direction, TouchUtil.Cal8Direction(new Vector(x, y)));
        }

        [Fact]
        public void RadianBetween_ClampsRoundingPastOne()
        {
            // Normalizing these gives a dot product a hair past 1 or -1, where Acos alone is NaN.
            Assert.Equal(0, TouchUtil.RadianBetween(new Vector(0.1, 1.1), new Vector(0.1, 1.1)), 6);
            Assert.Equal(Math.PI, TouchUtil.RadianBetween(new Vector(0.1, 1.1), new Vector(-0.1, -1.1)), 6);
            // The vectors have different lengths, 3 and 2, and still give exactly a right angle.
            Assert.Equal(Math.PI / 2, TouchUtil.RadianBetween(new Vector(3, 0), new Vector(0, 2)), 10);
        }
    }
}
