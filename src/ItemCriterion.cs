/*
 * Scores items by looking up their criterion value in a fixed table of scores. PreviewValues only
 * validates that every table score lies within zero to one, and ScoreValue converts each value to
 * the key type, returns its table score, and falls back to ScoreForItemNotFound or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ToolBox
{
    public class ItemCriterion<T> : BaseCriterion
    {
        protected IDictionary<T, double> itemValues;

        public ItemCriterion(string name, double weight, IDictionary<T, double> itemValues)
             : base(name, weight)
        {
            this.itemValues = itemValues;
        }

        double? scoreForItemNotFound = null;
        public double? ScoreForItemNotFound { get { return scoreForItemNotFound; } set { scoreForItemNotFound = value; } }

        public override void PreviewValues(System.Collections.IEnumerable values, System.Collections.IEnumerable items)
        {
            // An empty table throws here too, because Max has no element to return.
            if (itemValues.Values.Max() > 1 || itemValues.Values.Min() < 0)
            {
                throw new Exception("All itemValues supposed to be in range [0.0f, 1.0f] which is not the case");
            }
        }

        public override double ScoreValue(object value, object item)
        {
            if (value == null)
            {
                return ScoreForNullValue;
            }

            double result;
            // ChangeType needs an IConvertible value; a value 3 with string keys looks up "3".
            T key = (T)Convert.ChangeType(value, typeof(T));
            if (itemValues.TryGetValue(key, out result))
            {
                return result;
            }

            // Without a fallback score, an unknown value throws below.
            if (ScoreForItemNotFound != null)
            {
                return ScoreForItemNotFound.Value;
            }

            throw new Exception(String.Format("item value '{0}' ", value));
        }
    }
}
