/*
 * Regex rule that accepts text containing something shaped like an email address. The
 * AllowMultipleAddresses setter picks the error message and is the only place Expression is
 * assigned here. The property must therefore be set before Validate runs, with the same pattern
 * either way.
 */
namespace SelveLix.Console.Validation
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    class EmailValidationRule : RegexValidationRule
    {
        #region Constructor

        public EmailValidationRule()
        {
            // With IsNegative false, input is valid only when the pattern matches.
            this.IsNegative = false;
        }

        #endregion


        #region Private Fields

        private bool _AllowMultipleAddresses;
        #endregion

        #region Properties

        public bool AllowMultipleAddresses
        {
            get
            {
                return this._AllowMultipleAddresses;
            }
            set
            {
                _AllowMultipleAddresses = value;
                if (value)
                {
                    this.Expression = @".+\@(\[?)[a-zA-Z0-9\-\.]+\.([a-zA-Z]{2,8}|[0-9]{1,3})(\]?)";
                    this.ErrorMessage = "Not a valid email address.";
                }
                else
                {
                    this.ErrorMessage = "Not a valid email address. Multiple email addresses must be separated" +
                    "by a comma or semicolon.";

                    this.Expression = @".+\@(\[?)[a-zA-Z0-9\-\.]+\.([a-zA-Z]{2,8}|[0-9]{1,3})(\]?)";
                }
            }
        }
        #endregion
    }
}
