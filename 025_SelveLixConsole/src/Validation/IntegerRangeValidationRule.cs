using System;
using System.Windows.Controls;

namespace SelveLix.Console.Validation
{
	internal class IntegerRangeValidationRule : RangeValidationRule<int>
	{
		protected override bool IsInRange(object value)
		{
			// Both bounds are inclusive; null converts to 0, and text that is not a number throws.
			int test = Convert.ToInt32(value);
			return MinimumRange <= test && test <= MaximumRange;
		}
	}
}
