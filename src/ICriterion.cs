using System;
using System.Collections;

namespace ToolBox
{
  public interface ICriterion
  {
    void PreviewValues (IEnumerable values, IEnumerable items);
		double ScoreValue (object value, object item);
		double Weight { get; set; }							// importance of this criterion
		string Name   { get; }									// user freindly name of the criteria type
		/// <summary>
		/// Both functions are settable, so callers choose which items apply and how a value is dug
		/// out.
		/// </summary>
		Func<object, bool> HandleItem { get; set; }
		Func<object, object> GetCritValue { get; set; }		// the function to dig to the criteria value from the item
  }
}
