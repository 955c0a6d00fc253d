/*
 * Serves as the base for WPF validation rules that check a value against a minimum and a maximum
 * of type T. Validate passes unless the rule is enabled and the subclass's IsInRange returns
 * false. In that case it fails with the rule's ErrorMessage.
 */
using System;
using SelveLix.Console.Utility;
using System.Windows.Controls;
using System.Globalization;

namespace SelveLix.Console.Validation
{
    abstract class RangeValidationRule<T> : BaseValidationRule
    {
        #region Public Properties

        public T MinimumRange { get; set; }

        public T MaximumRange { get; set; }

        #endregion

        #region Override

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);

            if (this.IsEnabled && !this.IsInRange(value))
                result = new ValidationResult(false, this.ErrorMessage);

            return result;
        }

        /// <summary>
        /// Subclasses decide how the raw bound value is converted and compared against MinimumRange
        /// and MaximumRange.
        /// </summary>
        protected abstract bool IsInRange(object value);

        #endregion
    }
}
