/*
 * Converts a bound string into the port that Devices.GetPort returns for it, and hands values
 * coming back unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SelveLix.Sensors.Temperature;

namespace SelveLix.Console.Binding
{
	public class COMPortConverter : IValueConverter
	{
		public object Convert(object value, Type target, object parameter, CultureInfo culture)
		{
			// A value that is not a string reaches GetPort as null.
			return Devices.GetPort(value as string);
		}

		public object ConvertBack(object value, Type target, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
