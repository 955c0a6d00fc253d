/*
 * The opposite of CollectionHasElementsConverter: true for null or empty collections and false
 * once any element exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class InverseCollectionHasElementsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
                return true;

            // This uses the same IEnumerable<object> cast, so value-type sequences throw.
            return !((IEnumerable<object>)value).Any();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

}
