/*
 * Fits a natural cubic spline through the given points and evaluates it. The constructor sorts x
 * and y together, solves a tridiagonal system for the second derivatives at the interior knots,
 * and sets them to zero at both ends. Value evaluates the cubic of the interval holding the
 * argument, while ValueNew clamps outside the range.
 */
using System;
using System.Collections.Generic;
using CPE_Lib;

namespace CPE_CommonBlocks
{
    /// <summary>
    /// Оболочка, улучшающая работу с сплайнами, например, автоматически выполняет сортировку
    /// при помощи пузырька.
    /// </summary>
    public class Spline
    {
        /// <summary>
        /// Changing these lists after construction leaves x2 stale.
        /// </summary>
        public List<double> x = new List<double>();
        public List<double> y = new List<double>();

        /// <summary>
        /// Перестановка двух элементов списка.
        /// </summary>
        /// <param name="x"></param>
        private void Swap(List<double> x, int ind1, int ind2)
        {
            var t = x[ind1];

            x[ind1] = x[ind2];
            x[ind2] = t;
        }
        /// <summary>
        /// Сортировка одновременно сразу обоих массивов, согласно массиву х.
        /// </summary>
        private void Sort()
        {
            // Bubble sort keyed on x with matching swaps in y: x=[3,1,2], y=[30,10,20] becomes
            // x=[1,2,3], y=[10,20,30].
            for (var i = 1; i < x.Count; i++)
                for (var j = 0; j < x.Count - i; j++)
                    if (x[j + 1] < x[j])
                    {
                        Swap(x, j + 1, j);
                        Swap(y, j + 1, j);
                    }
        }

        public Spline(List<double> x_values, List<double> y_values)
        {
            // The lists are kept by reference, so the caller's own lists are reordered too.
            x = x_values;
            y = y_values;
            Sort();
            x2 = new List<double>();
            var e = new List<double>();
            var f = new List<double>();
            var g = new List<double>();
            var r = new List<double>();
            // Index 0 of each list is a placeholder; removing it leaves one row per interior knot.
            triangle(x, y, e, f, g, r);
            e.RemoveAt(0);
            f.RemoveAt(0);
            g.RemoveAt(0);
            r.RemoveAt(0);
            decompose(e, f, g);
            substitude_forvard(r, e);
            x2 = substitude_Back(r, f, g);
            // Zero second derivatives at both ends make the spline natural; x2 then has one entry
            // per knot.
            x2.Insert(0, 0);
            x2.Add(0);
        }

        private void triangle
            (List<double> x, List<double> y, List<double> e, List<double> f, List<double> g, List<double> r)
        {
            // n counts intervals; fewer than three points make the indexing below throw.
            var n = x.Count - 1;
            e.Clear();
            f.Clear();
            g.Clear();
            r.Clear();
            for (var i = 0; i < n; i++)
            {
                e.Add(0);
                f.Add(0);
                g.Add(0);
                r.Add(0);
            }

            f[1] = 2 * (x[2] - x[0]);
            g[1] = x[2] - x[1];
            r[1] = (6 / (x[2] - x[1])) * (y[2] - y[1]);
            r[1] = r[1] + (6 / (x[1] - x[0])) * (y[0] - y[1]);
            // Row i reads h(i-1)·M(i-1) + 2(h(i-1)+h(i))·M(i) + h(i)·M(i+1) = 6·(right slope −
            // left slope), with h(i)=x[i+1]−x[i]; for x=[0,1,2], y=[0,1,0] the only row is 4·M1 =
            // −12.
            for (var i = 1; i <= n - 2; i++)
            {
                e[i] = x[i] - x[i - 1];
                f[i] = 2 * (x[i + 1] - x[i - 1]);
                g[i] = x[i + 1] - x[i];
                r[i] = (6 / (x[i + 1] - x[i])) * (y[i + 1] - y[i]);
                r[i] = r[i] + (6 / (x[i] - x[i - 1])) * (y[i - 1] - y[i]);
            }

            e[n - 1] = x[n - 1] - x[n - 2];
            f[n - 1] = 2 * (x[n] - x[n - 2]);
            r[n - 1] = (6 / (x[n] - x[n - 1])) * (y[n] - y[n - 1]);
            r[n - 1] = r[n - 1] + (6 / (x[n - 1] - x[n - 2])) * (y[n - 2] - y[n - 1]);
        }

        /// <summary>
        /// In-place LU factoring: e becomes the multipliers and f the reduced diagonal.
        /// </summary>
        private void decompose(List<double> e, List<double> f, List<double> g)
        {
            for (var i = 1; i < f.Count; i++)
            {
                e[i] /= f[i - 1];
                f[i] = f[i] - e[i] * g[i - 1];
            }
        }

        /// <summary>
        /// Uses the multipliers from decompose, so it must run after it.
        /// </summary>
        private void substitude_forvard(List<double> r, List<double> e)
        {
            for (var i = 1; i < r.Count; i++)
                r[i] = r[i] - e[i] * r[i - 1];
        }

        /// <summary>
        /// Back substitution from the bottom row up; in the three-point example M1 = −12/4 = −3.
        /// </summary>
        private List<double> substitude_Back(List<double> r, List<double> f, List<double> g)
        {
            var res = new List<double>();
            var n = f.Count - 1;
            for (var i = 0; i <= n; i++) res.Add(0);

            res[n] = r[n] / f[n];
            for (var i = n - 1; i >= 0; i--)
                res[i] = (r[i] - g[i] * res[i + 1]) / f[i];
            return res;
        }
        //--------------------------------------------------------------------------
        private List<double> x2;

        /// <summary>
        /// Both end knots count as Valid; only values strictly outside are ValueOutOfRange.
        /// </summary>
        public CPE_ValidityDataTypes Status(double var)
        {
            return (var < x[0]) || (var > x[x.Count-1])
                     ? CPE_ValidityDataTypes.ValueOutOfRange
                     : CPE_ValidityDataTypes.Valid;
        }

        public double ValueNew(double var)
        {
            double result;
            if (var >= x[0] && var <= x[x.Count-1])
                result = Value(var);
            else
                if (var < x[0])
                result = y[0];
            else
                result = y[y.Count - 1];
            return result;
        }

        /// <summary>
        /// Расчет значения многочлена.
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public double Value(double var)
        {
            // A value on a shared knot takes the left interval. Outside the range the result is
            // −1, and a NaN argument matches no interval and returns −9.
            var n = x2.Count;
            double res = -9;
            if ((var < x[0]) || (var > x[x.Count - 1])) res = -1;
            else
            {
                for (var i = 1; i <= n; i++)
                {
                    if ((var >= x[i - 1]) && (var <= x[i]))
                    {
                        // With x2=[0,−3,0] from the example above, Value(1) gets c2=−0.5 and
                        // c4=1.5, giving −0.5+1.5=1=y[1]; with all x2 zero this reduces to linear
                        // interpolation.
                        var c1 = x2[i - 1] / 6 / (x[i] - x[i - 1]);
                        var c2 = x2[i] / 6 / (x[i] - x[i - 1]);
                        var c3 = y[i - 1] / (x[i] - x[i - 1]) - (x2[i - 1] / 6) * (x[i] - x[i - 1]);
                        var c4 = y[i] / (x[i] - x[i - 1]) - (x2[i] / 6) * (x[i] - x[i - 1]);
                        var y1 = c1 * Math.Pow(x[i] - var, 3);
                        var y2 = c2 * Math.Pow(var - x[i - 1], 3);
                        var y3 = c3 * (x[i] - var);
                        var y4 = c4 * (var - x[i - 1]);
                        res = y1 + y2 + y3 + y4;
                        break;
                    }
                }
            }

            return res;

        }
    }
}
