/*
 * Small numeric helpers for converting to double, rounding and comparing within a tolerance.
 */
using System;
using System.Collections.Generic;

namespace ToolBox
{
    public static class DoubleExtensions
    {
        public static double ToDouble(this int i)
        {
            return Convert.ToDouble(i);
        }

        public static double ToDouble(this long l)
        {
            return Convert.ToDouble(l);
        }

        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4; the result comes back
        /// as a double, and values outside the int range make Convert.ToInt32 throw.
        /// </summary>
        public static double RoundToInt(this double value)
        {
            return Convert.ToInt32(Math.Round(value));
        }

        /// <summary>
        /// The exact comparison first catches equal infinities and NaN against NaN, whose
        /// difference is NaN; the tolerance is absolute, not scaled to the size of the values.
        /// </summary>
        public static bool CompareWithEpsilon(this double value, double otherValue, double epsilon = 0.000000001)
        {
            if (EqualityComparer<double>.Default.Equals(value, otherValue))
                return true;

            return Math.Abs(value - otherValue) < epsilon;

        }
    }
}
