/*
 * Colors a bound enum by whether it has reached a threshold member passed as the converter
 * parameter. Convert compares underlying values with CompareTo. A value at or after the parameter
 * gives SuccessColor; a value before it, or any type mismatch, gives FailureColor. Both colors are
 * bindable properties set from XAML.
 */
using System;
using System.Globalization;
using Secure.Auth.Suite.Mobile.UI;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class EnumAfterToColorConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// Both colors default to null until they are set.
        /// </summary>
        public static readonly BindableProperty SuccessColorProperty =
            BindableProperty.Create(
                "SuccessColor",
                typeof(Microsoft.Maui.Graphics.Color),
                typeof(EnumToColorConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Graphics.Color SuccessColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(SuccessColorProperty); }
            set { SetValue(SuccessColorProperty, value); }
        }

        public static readonly BindableProperty FailureColorProperty =
            BindableProperty.Create(
                "FailureColor",
                typeof(Microsoft.Maui.Graphics.Color),
                typeof(EnumToColorConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Graphics.Color FailureColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(FailureColorProperty); }
            set { SetValue(FailureColorProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be an actual enum value, such as one from x:Static, not a string;
            // otherwise the result is FailureColor.
            var wantedValue = parameter as Enum;
            if (wantedValue is not null)
            {
                var testedValue = value as Enum;
                // A null value or a value of a different enum type falls through to FailureColor.
                if (testedValue is not null && testedValue.GetType() == parameter.GetType())
                {
                    // Example with ProcessState and parameter AWAITING (3): ACTIVATING (4) or
                    // AWAITING gives SuccessColor, while REGISTER_ERROR (2) gives FailureColor.
                    if (testedValue.CompareTo(wantedValue) < 0)
                    {
                        return FailureColor;
                    }
                    return SuccessColor;
                }
            }

            return FailureColor;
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
