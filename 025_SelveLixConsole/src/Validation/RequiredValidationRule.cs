/*
 * Fails with ErrorMessage when IsEnabled is true and the value is null, empty or not a string; a
 * string of spaces passes.
 */
using System.Globalization;
using System.Windows.Controls;

namespace SelveLix.Console.Validation
{
	internal class RequiredValidationRule : BaseValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			ValidationResult result = new ValidationResult(true, null);

			if (IsEnabled && string.IsNullOrEmpty(value as string))
			{
				result = new ValidationResult(false, ErrorMessage);
			}

			return result;
		}
	}
}
