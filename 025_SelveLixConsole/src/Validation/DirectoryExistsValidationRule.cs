/*
 * Passes only when the value is a string naming an existing directory; a null value, a non-string
 * or a missing path fails with ErrorMessage.
 */
using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace SelveLix.Console.Validation
{
	internal class DirectoryExistsValidationRule : BaseValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			ValidationResult result = new ValidationResult(true, null);

			if ((value as string) == null ||
				Directory.Exists((string)value) == false)
			{
				result = new ValidationResult(false, ErrorMessage);
			}

			return result;
		}
	}
}
