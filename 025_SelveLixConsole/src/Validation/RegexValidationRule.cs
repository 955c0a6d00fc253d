using System;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Globalization;

namespace SelveLix.Console.Validation
{
    class RegexValidationRule : BaseValidationRule
    {

        /// <summary>
        /// Regular expression used for validation
        /// </summary>
        public string Expression
        {
            get;
            set;
        }

        /// <summary>
        /// If set to true, ValidationResult is valid if regex does not match.
        /// If set to false, ValidationResult is valid if regex matches.
        /// </summary>
        public bool IsNegative
        {
            get;
            set;
        }

        /// <summary>
        /// Validates string against regex, returns ValidationResult
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {

            var bIsMatch = false;
            // A disabled rule always reports valid.
            var validationResult = new ValidationResult(true, null);

            // Only validate if User has set IsEnabled Property to true
            if (this.IsEnabled)
            {
                // Built on every call; case is ignored and ^ and $ match at each line.
                var regex = new Regex(this.Expression,
                    RegexOptions.IgnoreCase | RegexOptions.Multiline);

                // IsMatch succeeds on a match anywhere in the text unless the pattern is anchored.
                bIsMatch = regex.IsMatch(value as string);

                // Valid when the pattern matches, or when it does not and IsNegative is set.
                if ((bIsMatch == false && !this.IsNegative) || (bIsMatch && this.IsNegative))
                {
                    validationResult = new ValidationResult(false, this.ErrorMessage);
                }
            }

            return validationResult;
        }
    }
}
