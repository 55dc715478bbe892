using System;
using System.Windows.Data;
using System.Windows.Media;
using Interfaces;

namespace View.ValueConverter
{
    /// <summary>
    /// One-way converter from an ImagesEnum value to its image brush (ImageLoaderExt); NO_IMAGE
    /// gives no brush.
    /// </summary>
    [ValueConversion(typeof(ImagesEnum), typeof(Brush))]
    public sealed class ConverterImagesEnum2Brush : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ImageLoaderExt.GetImageFromEnum((ImagesEnum)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
