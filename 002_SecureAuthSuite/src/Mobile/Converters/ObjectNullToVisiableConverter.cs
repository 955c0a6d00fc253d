/*
 * Returns true for any non-null bound value and false for null; ConvertBack returns the value
 * untouched.
 */
using System;
using System.Globalization;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class ObjectNullToVisiableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is not null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
