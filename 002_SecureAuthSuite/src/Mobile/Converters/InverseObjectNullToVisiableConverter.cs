/*
 * Returns true when the bound value is null and false otherwise, the opposite of
 * ObjectNullToVisiableConverter.
 */
using System;
using System.Globalization;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class InverseObjectNullToVisiableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is null ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
