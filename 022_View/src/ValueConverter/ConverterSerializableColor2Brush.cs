/*
 * One-way binding converter from a SerializableColor to a new SolidColorBrush; null passes through
 * as null, and any other type throws InvalidOperationException naming that type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Media;
using Interfaces;

namespace View.ValueConverter {



    public sealed class ConverterSerializableColor2Brush : IValueConverter {

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (null == value) {
                return null;
            }
            if (value is SerializableColor) {
                SerializableColor aColor = (SerializableColor)value;
                // Each conversion creates a new brush from the color.
                return new SolidColorBrush(aColor.GetAsColor());
            }
            Type t = value.GetType();
            throw new InvalidOperationException(
                "value-object (of type '" + t.Name + "') is not supported.");
        }

        /// <summary>
        /// Throws on every call, so bindings that use this converter must not write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }


    }
}
