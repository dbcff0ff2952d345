/*
 * Lets a criterion's scoring be supplied as delegates: PreviewValues runs the optional preview
 * delegate over all values and items and keeps its result, which ScoreValue then passes as the
 * third argument to the score delegate for each value.
 */
using System;
using System.Collections;

namespace ToolBox
{
    public class CustomCriterion : BaseCriterion
    {
        Func<IEnumerable, IEnumerable, object> previewValues;
        Func<object, object, object, double> scoreValue;
        object customData;

        public CustomCriterion(string name, double weight, Func<IEnumerable, IEnumerable, object> previewValues, Func<object, object, object, double> scoreValue)
            : base(name, weight)
        {
            this.previewValues = previewValues;
            this.scoreValue = scoreValue;
        }

        public override void PreviewValues(IEnumerable values, IEnumerable items)
        {
            // Without a preview delegate the custom data keeps what it held before, null at first;
            // each call with one replaces it.
            if (previewValues != null)
                customData = previewValues(values, items);
        }

        public override double ScoreValue(object value, object item)
        {
            return scoreValue(value, item, customData);
        }
    }
}
