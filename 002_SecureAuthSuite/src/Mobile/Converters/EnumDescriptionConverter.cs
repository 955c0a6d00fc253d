using System;
using System.Globalization;
using Secure.Auth.Suite.Common.Extensions;

namespace Secure.Auth.Suite.Mobile.Converters
{
    /// <summary>
    /// Absent from the first commit, written from the markup that uses it (AccountHome.xaml): the text of an enum value's
    /// Description attribute, or its name when it has none.
    /// </summary>
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Enum)?.GetEnumDescription();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
