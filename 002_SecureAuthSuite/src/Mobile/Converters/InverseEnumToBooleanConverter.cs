using System;
using System.Globalization;

namespace Secure.Auth.Suite.Mobile.Converters
{
    /// <summary>
    /// Absent from the first commit, written from the markup that uses it (Home.xaml, AccountHome.xaml): the negation of
    /// EnumToBooleanConverter, true when the bound enum value is none of the members the parameter names.
    /// </summary>
    public class InverseEnumToBooleanConverter : EnumToBooleanConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)base.Convert(value, targetType, parameter, culture);
        }
    }
}
