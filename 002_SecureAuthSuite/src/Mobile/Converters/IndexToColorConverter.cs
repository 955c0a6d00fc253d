/*
 * Gives alternating row colors. It finds the bound item's position in the CollectionView passed as
 * the parameter and returns OddColor for odd positions and EvenColor otherwise. Both colors are
 * bindable properties.
 */
using System;
using System.Globalization;
using Secure.Auth.Suite.Mobile.Extensions;

namespace Secure.Auth.Suite.Mobile.Converters
{
    public class IndexToColorConverter : BindableObject, IValueConverter
    {
        public static readonly BindableProperty EvenColorProperty =
            BindableProperty.Create(
                "EvenColor",
                typeof(Microsoft.Maui.Graphics.Color),
                typeof(IndexToColorConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Graphics.Color EvenColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(EvenColorProperty); }
            set { SetValue(EvenColorProperty, value); }
        }

        public static readonly BindableProperty OddColorProperty =
            BindableProperty.Create(
                "OddColor",
                typeof(Microsoft.Maui.Graphics.Color),
                typeof(IndexToColorConverter), null,
                BindingMode.OneWay);

        public Microsoft.Maui.Graphics.Color OddColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(OddColorProperty); }
            set { SetValue(OddColorProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a CollectionView with a non-null ItemsSource; otherwise the
            // member access throws.
            var firlterView = parameter as CollectionView;
            var collectionSource = firlterView.ItemsSource.Cast<object>();
            int index = collectionSource.IndexOf(value);
            // Indexes 0 and 2 give EvenColor and 1 and 3 give OddColor. A negative index also
            // gives OddColor, because C# keeps the sign: -1 % 2 is -1.
            if (index % 2 != 0)
            {
                return OddColor;
            }

            return EvenColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Two-way binding is unsupported.
            throw new NotSupportedException();
        }
    }
}
