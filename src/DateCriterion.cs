/*
 * Scores dates as numbers by turning each DateTime into its OLE Automation date, days since 30
 * December 1899 with the time as a fraction, so noon adds 0.5.
 */
using System;

namespace ToolBox
{
    public class DateCriterion : NumericCriterion
    {
        public DateCriterion(string name, double weight, bool ascending = true)
            : base(name, weight, ascending)
        {
        }

        protected override double ConvertValue(object value)
        {
            return ((DateTime)value).ToOADate();
        }
    }
}
