using System;
using System.Globalization;
using System.Linq;

namespace Secure.Auth.Suite.Mobile.Converters
{
    /// <summary>
    /// Absent from the first commit, written from the markup that uses it (Home.xaml, and AccountHome.xaml through
    /// InverseEnumToBooleanConverter): true when the bound enum value is one of the members the parameter names,
    /// separated by '|' ('None|Declined').
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Enum || parameter is not string names)
                return false;

            return names.Split('|').Any(name => string.Equals(name.Trim(), value.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
