using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace View.ValueConverter
{
    /// <summary>
    ///  Converter which checks whether an enum value is packed with the binding specified in the ConverterParameter (as a string)
    /// </summary>
    public sealed class EnumBooleanConverter : IValueConverter
    {
        /// <summary>
        /// The parameter names an enum member. Returns true only when it equals the bound value.
        /// Undefined values, such as combined flags, give UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is string enumString))
                return DependencyProperty.UnsetValue;

            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            var enumValue = Enum.Parse(value.GetType(), enumString);

            return enumValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unchecked box writes nothing back, so only checking pushes the parameter's value
            // to the source.
            if (!(parameter is string enumString) || value.Equals(false))
                return DependencyProperty.UnsetValue;

            return Enum.Parse(targetType, enumString);
        }
    }
}
