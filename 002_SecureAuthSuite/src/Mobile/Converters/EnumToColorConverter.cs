/*
 * Colors a bound enum by whether it equals the member named in the string converter parameter. A
 * match gives EqualColor and anything else gives NotEqualColor. Both colors are bindable
 * properties with null defaults.
 */
using System;
using System.Globalization;
using Secure.Auth.Suite.Mobile.UI;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class EnumToColorConverter : BindableObject, IValueConverter
    {
        public static readonly BindableProperty EqualColorProperty =
            BindableProperty.Create(
                "EqualColor",
                typeof(Microsoft.Maui.Graphics.Color),
                typeof(EnumToColorConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Graphics.Color EqualColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(EqualColorProperty); }
            set { SetValue(EqualColorProperty, value); }
        }

        public static readonly BindableProperty NotEqualColorProperty =
            BindableProperty.Create(
                "NotEqualColor",
                typeof(Microsoft.Maui.Graphics.Color),
                typeof(EnumToColorConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Graphics.Color NotEqualColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(NotEqualColorProperty); }
            set { SetValue(NotEqualColorProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string parameter returns false instead of a color.
            if (!(parameter is string))
                return false;

            // The value must be non-null. A value that is not a declared member of its enum, such
            // as a cast integer outside the members, also returns false.
            if (!Enum.IsDefined(value.GetType(), value))
                return false;

            var converted = (string)parameter;
            // Enum.Parse is case-sensitive here and throws ArgumentException when the parameter
            // names no member. For example, parameter "ABOUT" against DeviceDetailView.CERTIFICATE
            // yields NotEqualColor.
            var enumValue = Enum.Parse(value.GetType(), converted);
            return !enumValue.Equals(value) ? NotEqualColor : EqualColor;
        }

        /// <summary>
        /// This is not expected to actually do anything.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
