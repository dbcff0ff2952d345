/*
 * Scores numbers, and dates as OLE automation dates, by their linear position between a minimum
 * and maximum. PreviewValues takes the bounds from the non-null values unless both were set
 * beforehand and stores their span; ScoreValue then maps each value into zero to one, reversed
 * when descending, so PreviewValues must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ToolBox
{
    public class NumericCriterion : BaseCriterion
    {
        double range;
        double? min;
        double? max;
        bool ascending;

        public NumericCriterion(string name, double weight, bool ascending = true)
            : base(name, weight)
        {
            this.Ascending = ascending;
        }

        public double? Min { get { return min; } set { min = value; } }
        public double? Max { get { return max; } set { max = value; } }
        public bool Ascending
        {
            get { return ascending; }
            set { ascending = value; }
        }

        protected virtual double ConvertValue(object value)
        {
            if (value is DateTime)
                return ((DateTime)value).ToOADate();
            return Convert.ToDouble(value);
        }

        public override void PreviewValues(System.Collections.IEnumerable values, System.Collections.IEnumerable items)
        {
            // If only one bound was set, both are replaced by the values' extremes.
            if (min == null || max == null)
            {
                min = double.MaxValue;
                max = double.MinValue;
                foreach (object value in values)
                {
                    if (value != null)
                    {
                        double val = ConvertValue(value);
                        min = Math.Min(min.Value, val);
                        max = Math.Max(max.Value, val);
                    }
                }
            }

            range = max.Value - min.Value;
        }

        public override double ScoreValue(object value, object item)
        {
            if (value == null)
            {
                return ScoreForNullValue;
            }

            double numericValue = ConvertValue(value);
            double result = 1d;
            // A zero span, or the negative span left when all values are null, scores every value
            // 1.
            if (range > 0d)
            {
                if (Ascending)
                    result = (numericValue - min.Value) / range;
                else
                    result = (max.Value - numericValue) / range;
                // Values outside preset bounds are clamped to zero or one.
                result = Math.Min(1d, result);
                result = Math.Max(0d, result);
            }

            return result;
        }
    }
}
