/*
 * Validation rule that passes only when the value is a string path to an existing file, and
 * otherwise returns the inherited ErrorMessage.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace SelveLix.Console.Validation
{
    class FileExistsValidationRule : BaseValidationRule
    {
        /// <summary>
        /// Validates that the value names an existing file.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var validationResult = new ValidationResult(true, null);
            var path = value as string;

            // Non-string values and missing files both fail. File.Exists also returns false for a
            // directory path.
            if (path == null || !File.Exists(path))
            {
                validationResult = new ValidationResult(false, this.ErrorMessage);
            }

            return validationResult;
        }
    }
}
