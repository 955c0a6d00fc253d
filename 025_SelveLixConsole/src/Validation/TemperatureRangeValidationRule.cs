/*
 * Checks that the value parses as a number within the sensor range for the current Units, and
 * names the bounds in the error message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace SelveLix.Console.Validation
{
	internal class TemperatureRangeValidationRule : ValidationRule
	{
		public string Units { get; set; }

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			ValidationResult result = new ValidationResult(true, null);
			double test = 0;
			double min = 0;
			double max = 0;
			bool converted = double.TryParse(value.ToString(), out test);

            // Any Units other than "C", including null, uses -67 to 257, which is -55 °C to 125 °C
            // expressed in Fahrenheit.
            if (Units == "C")
			{
				min = -55;
				max = 125;
			}
			else
			{
				min = -67;
				max = 257;
			}

			if (converted == false ||
				min > test || test > max)
			{
				string error = string.Format("The range must be between {0}°{2} and {1}°{2}.", min, max, Units);
				result = new ValidationResult(false, error);
			}

			return result;
		}
	}
}
