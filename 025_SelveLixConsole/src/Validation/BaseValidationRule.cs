/*
 * Common base for the console's WPF validation rules. It adds an IsEnabled switch that starts true
 * and an ErrorMessage that derived rules return as the content of a failing ValidationResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelveLix.Console.Validation
{
    internal abstract class BaseValidationRule : ValidationRule
    {
        #region Fields

        private string errorMessage;
        private bool isEnabled;

        #endregion

        #region Constructor

        public BaseValidationRule()
        {
            // Validation is on by default. IsEnabled false only takes effect in rules that check
            // it, such as RegexValidationRule; FileExistsValidationRule does not read it.
            this.IsEnabled = true;
        }

        #endregion

        #region Properties

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.isEnabled = value;
            }
        }

        /// <summary>
        /// Null until set; derived rules pass it into the failing ValidationResult as it is.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }

            set
            {
                this.errorMessage = value;
            }
        }

        #endregion
    }
}
