/*
 * Negates a bool binding value; ConvertBack returns the value unchanged rather than negated.
 */
using System;
using System.Globalization;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only bool targets are accepted; any other target throws before the value is read.
            if (targetType != typeof(Boolean))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }
            // The value must be a boxed bool; null or another type makes the unboxing throw.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
