/*
 * A converter that passes values through unchanged in both directions. It gives a place in a
 * binding to set a breakpoint and inspect the values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace View.ValueConverter
{
    /// <summary>
    /// Description: For debug or break point endding.
    /// </summary>
    public sealed class ConverterDebug : IValueConverter
    {
        public ConverterDebug()
        {
        }

        /// <summary>
        /// Returns the value as it is, whatever the target type or parameter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
       
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
