/*
 * A one-way binding converter that maps true to Visible and false to Collapsed. Converting back is
 * not supported.
 */
using System.Windows;
using System.Windows.Data;

namespace View.ValueConverter
{
    /// <summary>
    /// Description: bool convert visibility
    /// </summary>
    [ValueConversion(typeof(string), typeof(Visibility))]
    public sealed class ConverterBool2Visibility : IValueConverter
    {
        public ConverterBool2Visibility()
        {
        }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so anything other than a bool, including null, makes
            // this cast throw.
            if ((bool)value)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
        /// <summary>
        /// Throws NotSupportedException, so only OneWay or OneTime bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
