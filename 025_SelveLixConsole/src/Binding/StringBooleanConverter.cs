/*
 * Links a checked state to a string setting for radio-button bindings. Convert returns true when
 * the value's text equals the parameter. ConvertBack returns the parameter when checked, and when
 * unchecked the other of "C" and "F".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelveLix.Console.Binding
{
    public class StringBooleanConverter : IValueConverter
    {

        public object Convert(object value, Type target, object parameter, CultureInfo culture)
        {
            var val = value.ToString();
            var param = parameter as string;
            var returnVal = false;
            if (param == null)
            {
                // Without a string parameter, every value converts to true.
                returnVal = true;
            }
            else
            {
                returnVal = val == param;
            }

            return returnVal;
        }

        public object ConvertBack(object value, Type target, object parameter, CultureInfo culture)
        {
            var check = (bool)value;
            var param = (string)parameter;

            if (check == false)
            {
                // Parameter "C" gives "F"; any other parameter gives "C".
                return (param == "C") ? "F" : "C";

            }
            else
            {
                return param;
            }
        }
    }
}
