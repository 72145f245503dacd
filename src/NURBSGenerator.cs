using System;
using System.Collections.Generic;

namespace DradeTia
{
    /// <summary>
    /// Samples a NURBS curve over weighted control points. InitKnotVector must be called for the
    /// point count and degree before CreateNURBSpline uses them.
    /// </summary>
    class NURBSGenerator
    {
        private double[] knots;

        /// <summary>
        /// Clamped uniform knot vector: degree + 1 zeros, even steps, degree + 1 ones, so the
        /// curve starts at the first control point and ends at the last.
        /// </summary>
        public void InitKnotVector(int count, int degree)
        {
            knots = new double[count + degree + 1];
            int spans = count - degree;
            for (int i = 0; i < knots.Length; i++)
            {
                knots[i] = Math.Min(Math.Max(i - degree, 0), spans) / (double)spans;
            }
        }

        /// <summary>
        /// Fills x and y with that many samples, evenly spaced in the curve parameter from 0 to 1.
        /// </summary>
        public void CreateNURBSpline(int points, ref double[] x, ref double[] y, List<ControlPoint> controlPoints, int degree)
        {
            x = new double[points];
            y = new double[points];
            double[] basis = new double[degree + 1];
            for (int s = 0; s < points; s++)
            {
                double u = (double)s / (points - 1);
                int span = FindSpan(controlPoints.Count - 1, degree, u);
                BasisFunctions(span, u, degree, basis);

                double sumX = 0, sumY = 0, sumW = 0;
                for (int j = 0; j <= degree; j++)
                {
                    ControlPoint cp = controlPoints[span - degree + j];
                    double nw = basis[j] * cp.Weight;
                    sumX += nw * cp.X;
                    sumY += nw * cp.Y;
                    sumW += nw;
                }
                x[s] = sumX / sumW;
                y[s] = sumY / sumW;
            }
        }

        /// <summary>
        /// The knot span holding u; u = 1 belongs to the last span.
        /// </summary>
        private int FindSpan(int last, int degree, double u)
        {
            if (u >= knots[last + 1])
                return last;
            int span = degree;
            while (u >= knots[span + 1])
                span++;
            return span;
        }

        /// <summary>
        /// The degree + 1 B-spline basis values that are not zero in this span (Cox-de Boor).
        /// </summary>
        private void BasisFunctions(int span, double u, int degree, double[] basis)
        {
            double[] left = new double[degree + 1];
            double[] right = new double[degree + 1];
            basis[0] = 1;
            for (int j = 1; j <= degree; j++)
            {
                left[j] = u - knots[span + 1 - j];
                right[j] = knots[span + j] - u;
                double saved = 0;
                for (int r = 0; r < j; r++)
                {
                    double temp = basis[r] / (right[r + 1] + left[j - r]);
                    basis[r] = saved + right[r + 1] * temp;
                    saved = left[j - r] * temp;
                }
                basis[j] = saved;
            }
        }
    }

    class ControlPoint
    {
        public double X, Y, Weight;

        public ControlPoint(double x, double y, double weight)
        {
            X = x;
            Y = y;
            Weight = weight;
        }

        /// <summary>
        /// The weight defaults to 1.
        /// </summary>
        public ControlPoint(double x, double y) : this(x, y, 1) { }
    }
}
