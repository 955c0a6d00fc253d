/*
 * Bindable converter choosing between two colors set in XAML: EnableColor for a non-null bound
 * value and DisableColor for null. Because both are bindable properties, they can themselves be
 * bound or styled.
 */
using System;
using System.Globalization;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class ObjectNullToColorConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// The default is null, so an unset EnableColor makes Convert return null for non-null
        /// inputs.
        /// </summary>
        public static readonly BindableProperty EnableColorProperty =
            BindableProperty.Create(
                "EnableColor",
                typeof(Microsoft.Maui.Graphics.Color),
                typeof(ObjectNullToColorConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Graphics.Color EnableColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(EnableColorProperty); }
            set { SetValue(EnableColorProperty, value); }
        }

        /// <summary>
        /// The default is likewise null, so an unset DisableColor returns null for null inputs.
        /// </summary>
        public static readonly BindableProperty DisableColorProperty =
            BindableProperty.Create(
                "DisableColor",
                typeof(Microsoft.Maui.Graphics.Color),
                typeof(ObjectNullToColorConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Graphics.Color DisableColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(DisableColorProperty); }
            set { SetValue(DisableColorProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is not null ? EnableColor : DisableColor;
        }

        /// <summary>
        /// ConvertBack returns its input unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
