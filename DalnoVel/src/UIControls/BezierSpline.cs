using System.Windows;

namespace DalnoVel.UIControls
{
    /// <summary>
    /// A smooth curve through points: the two control points of each cubic Bezier segment, chosen
    /// so that the first and second derivatives match where segments meet and the second
    /// derivative is zero at both ends.
    /// </summary>
    public static class BezierSpline
    {
        /// <summary>
        /// n knots give n - 1 segments; both output arrays hold one control point a segment.
        /// </summary>
        public static void GetCurveControlPoints(Point[] knots, out Point[] firstControlPoints, out Point[] secondControlPoints)
        {
            int n = knots.Length - 1;
            if (n == 1)
            {
                // One segment: a straight line, with the control points at its thirds.
                firstControlPoints = new[] { new Point((2 * knots[0].X + knots[1].X) / 3, (2 * knots[0].Y + knots[1].Y) / 3) };
                secondControlPoints = new[] { new Point(2 * firstControlPoints[0].X - knots[0].X, 2 * firstControlPoints[0].Y - knots[0].Y) };
                return;
            }

            var rhsX = new double[n];
            var rhsY = new double[n];
            for (int i = 1; i < n - 1; i++)
            {
                rhsX[i] = 4 * knots[i].X + 2 * knots[i + 1].X;
                rhsY[i] = 4 * knots[i].Y + 2 * knots[i + 1].Y;
            }
            rhsX[0] = knots[0].X + 2 * knots[1].X;
            rhsY[0] = knots[0].Y + 2 * knots[1].Y;
            rhsX[n - 1] = (8 * knots[n - 1].X + knots[n].X) / 2.0;
            rhsY[n - 1] = (8 * knots[n - 1].Y + knots[n].Y) / 2.0;

            double[] x = Solve(rhsX);
            double[] y = Solve(rhsY);

            firstControlPoints = new Point[n];
            secondControlPoints = new Point[n];
            for (int i = 0; i < n; i++)
            {
                firstControlPoints[i] = new Point(x[i], y[i]);
                secondControlPoints[i] = i < n - 1
                    ? new Point(2 * knots[i + 1].X - x[i + 1], 2 * knots[i + 1].Y - y[i + 1])
                    : new Point((knots[n].X + x[n - 1]) / 2, (knots[n].Y + y[n - 1]) / 2);
            }
        }

        /// <summary>
        /// Solves the tridiagonal system with 1 below, 4 (2 in the first row, 3.5 in the last) on and 1
        /// above the diagonal.
        /// </summary>
        private static double[] Solve(double[] rhs)
        {
            int n = rhs.Length;
            var result = new double[n];
            var factor = new double[n];
            double b = 2.0;
            result[0] = rhs[0] / b;
            for (int i = 1; i < n; i++)
            {
                factor[i] = 1 / b;
                b = (i < n - 1 ? 4.0 : 3.5) - factor[i];
                result[i] = (rhs[i] - result[i - 1]) / b;
            }
            for (int i = 1; i < n; i++)
            {
                result[n - i - 1] -= factor[n - i] * result[n - i];
            }
            return result;
        }
    }
}
