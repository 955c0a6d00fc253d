/*
 * Returns true when the value's ToString text is non-empty. Null and empty strings give false,
 * while whitespace-only text gives true.
 */
using System;
using System.Globalization;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString()) ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
