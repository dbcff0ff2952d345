using System;
using System.Collections;

namespace ToolBox
{
    /// <summary>
    /// Common part of the criteria: name, weight, the optional item filter and value accessor,
    /// and the score given to a null value.
    /// </summary>
    public abstract class BaseCriterion : ICriterion
    {
        string name;
        double weight;
        double scoreForNullValue = 0d;

        protected BaseCriterion(string name, double weight)
        {
            this.name = name;
            this.weight = weight;
        }

        public string Name { get { return name; } }
        public double Weight { get { return weight; } set { weight = value; } }
        public double ScoreForNullValue { get { return scoreForNullValue; } set { scoreForNullValue = value; } }
        public Func<object, bool> HandleItem { get; set; }
        public Func<object, object> GetCritValue { get; set; }

        public abstract void PreviewValues(IEnumerable values, IEnumerable items);
        public abstract double ScoreValue(object value, object item);
    }
}
