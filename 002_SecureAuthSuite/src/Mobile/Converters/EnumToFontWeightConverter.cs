/*
 * Picks EqualFontWeight when the bound enum equals the member named by the string parameter and
 * NotEqualFontWeight otherwise. Both weights are bindable FontAttributes properties.
 */
using System;
using System.Globalization;
using Secure.Auth.Suite.Mobile.UI;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class EnumToFontWeightConverter : BindableObject, IValueConverter
    {
        public static readonly BindableProperty EqualFontWeightProperty =
            BindableProperty.Create(
                "EqualFontWeight",
                typeof(Microsoft.Maui.Controls.FontAttributes),
                typeof(EnumToFontWeightConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Controls.FontAttributes EqualFontWeight
        {
            get { return (Microsoft.Maui.Controls.FontAttributes)GetValue(EqualFontWeightProperty); }
            set { SetValue(EqualFontWeightProperty, value); }
        }

        public static readonly BindableProperty NotEqualFontWeightProperty =
            BindableProperty.Create(
                "NotEqualFontWeight",
                typeof(Microsoft.Maui.Controls.FontAttributes),
                typeof(EnumToFontWeightConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Controls.FontAttributes NotEqualFontWeight
        {
            get { return (Microsoft.Maui.Controls.FontAttributes)GetValue(NotEqualFontWeightProperty); }
            set { SetValue(NotEqualFontWeightProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string parameter returns false rather than a FontAttributes value.
            if (!(parameter is string))
                return false;

            // The value must not be null; an undeclared value also returns false.
            if (!Enum.IsDefined(value.GetType(), value))
                return false;

            var converted = (string)parameter;
            // Parse uses the value's own enum type, so the parameter must be a member name or
            // number of that type, or ArgumentException is thrown. For example, "HOME" with
            // UIState.HOME gives EqualFontWeight.
            var enumValue = Enum.Parse(value.GetType(), converted);
            return enumValue.Equals(value) ? EqualFontWeight : NotEqualFontWeight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
