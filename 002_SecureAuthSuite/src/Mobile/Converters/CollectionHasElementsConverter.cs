/*
 * Binding converter that yields true when the bound collection has at least one element; it yields
 * false for null or empty.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class CollectionHasElementsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
                return false;

            // The cast needs an IEnumerable<object>, so a sequence of value types such as
            // List<int> throws InvalidCastException.
            return ((System.Collections.Generic.IEnumerable<object>)value).Any();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
