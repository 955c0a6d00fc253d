using System;
using System.Windows.Controls;

namespace SelveLix.Console.Validation
{
	internal class IntegerRangeValidationRule : RangeValidationRule<int>
	{
		protected override bool IsInRange(object value)
		{
			// Both bounds are inclusive; null converts to 0, and text that is not a number is out of range.
			int test;
			try
			{
				test = Convert.ToInt32(value);
			}
			catch (FormatException)
			{
				return false;
			}
			return MinimumRange <= test && test <= MaximumRange;
		}
	}
}
