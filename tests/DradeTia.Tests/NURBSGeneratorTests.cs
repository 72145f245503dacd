/*
 * Tests NURBSGenerator on the cubic curve an EQ band is drawn with. It checks that the clamped
 * knots pin both ends to the first and last control points and that the deepest sample sits near
 * the peak point. A second case gives the peak point more weight.
 */
using System.Collections.Generic;
using System.Linq;
using DradeTia;
using Xunit;

namespace DradeTia.Tests
{
    public class NURBSGeneratorTests
    {
        /// <summary>
        /// The seven points EQDialog.DrawEQ builds for one band: start, shoulders at 1.5 widths,
        /// tips at one width, the peak at Freq with the gain, end.
        /// </summary>
        private static List<ControlPoint> BandPoints(double freq, double gain, double width)
        {
            return new List<ControlPoint>
            {
                new ControlPoint(0, 0),
                new ControlPoint(freq - width - (width / 2), 0),
                new ControlPoint(freq - width, 0),
                new ControlPoint(freq, gain),
                new ControlPoint(freq + width, 0),
                new ControlPoint(freq + width + (width / 2), 0),
                new ControlPoint(448, 0),
            };
        }

        [Fact]
        public void EqBandCurveRunsFromStartToEndAndPeaksAtItsFrequency()
        {
            // Sliders Freq 32, Gain 100, Width 20, scaled as DrawEQ does.
            double freq = 32 * 3.5, gain = (100 - 64) * -1, width = 20 + 1.5;
            NURBSGenerator nrbG = new NURBSGenerator();
            List<ControlPoint> points = BandPoints(freq, gain, width);
            // Seven points at degree 3 make eleven knots: 0, 0, 0, 0, 0.25, 0.5, 0.75, 1, 1, 1, 1.
            nrbG.InitKnotVector(points.Count, 3);
            double[] x = null, y = null;

            // Sample 64 has u exactly 1, which FindSpan puts in the last span, so the curve
            // reaches the end point.
            nrbG.CreateNURBSpline(65, ref x, ref y, points, 3);

            Assert.Equal(65, x.Length);
            Assert.Equal(65, y.Length);
            Assert.Equal(0, x[0], 9);
            Assert.Equal(0, y[0], 9);
            Assert.Equal(448, x[64], 9);
            Assert.Equal(0, y[64], 9);
            // The gain is negative, so the lowest y marks the peak.
            int peak = Enumerable.Range(0, 65).OrderBy(i => y[i]).First();
            Assert.InRange(x[peak], freq - width, freq + width);
            Assert.InRange(y[peak], gain, gain / 2);
        }

        [Fact]
        public void HeavierPeakPointPullsTheCurveTowardsTheGain()
        {
            NURBSGenerator nrbG = new NURBSGenerator();
            List<ControlPoint> points = BandPoints(112, -36, 21.5);
            nrbG.InitKnotVector(points.Count, 3);
            double[] x = null, y = null;
            nrbG.CreateNURBSpline(65, ref x, ref y, points, 3);
            double plainPeak = y.Min();

            points[3] = new ControlPoint(112, -36, 4);
            nrbG.CreateNURBSpline(65, ref x, ref y, points, 3);

            // Each sample is a positively weighted average of y values between -36 and 0, so even
            // a heavier peak cannot go below -36.
            Assert.InRange(y.Min(), -36, plainPeak - 1);
        }
    }
}
