using System;
using System.Text.RegularExpressions;

namespace SelveLix.Console.Utility
{
    /// <remarks>
    /// This is a helper class, has only static methods.
    /// </remarks>
    static class DigitChecker
    {
        /// <summary>
        /// True when the text holds any non-digit character; "" gives false.
        /// </summary>
        public static bool IsValidPositiveWhole(string text)
        {
            var objRegex = new Regex("[^0-9]+");

            return objRegex.IsMatch(text);
        }

        /// <summary>
        /// True when any character besides digits, '.' and '-' is present.
        /// </summary>
        public static bool IsValidReal(string text)
        {
            var objRegex = new Regex("[^0-9.-]+");//regex that matches disallowed text

            return objRegex.IsMatch(text);            
        }
    }
}
