/*
 * Maps a Boolean to Visibility and back, with the converter parameter choosing the sense: "O"
 * shows the element when the value is true, and "D" shows it when the value is false.
 */
using System;
using System.Windows.Data;
using System.Windows;
	
namespace SelveLix.Console.Binding
{
	/// <summary>
	/// Converter for binding Visibility to Boolean.
	/// </summary>
	internal class VisibilityBooleanConverter : IValueConverter
	{
		public Object Convert(Object value, Type target, Object parameter, System.Globalization.CultureInfo culture)
		{
			bool val = (bool)value;
			string param = (string)parameter;

			// Any other parameter yields Hidden for both values, and Hidden keeps the element's
			// layout space.
			Visibility visibility = (val == true && param == "O") || (val == false && param == "D") ?
				Visibility.Visible : Visibility.Hidden;

			return visibility;
		}

		public Object ConvertBack(Object value, Type target, Object parameter, System.Globalization.CultureInfo culture)
		{
			string val = Enum.GetName(typeof(Visibility), value);
			Visibility visibility = (Visibility)Enum.Parse(typeof(Visibility), val);
			string param = (string)parameter;

			// Collapsed returns false for either parameter.
			return visibility == Visibility.Visible && param == "O" ||
					visibility == Visibility.Hidden && param == "D";
		}
	}
}
