/*
 * A ContentControl that adds one bindable Thickness property, BorderMargin, which this class does
 * not read itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace View.Controls
{
    public sealed class HeaderCtrl : ContentControl
    {
        public static readonly DependencyProperty BorderMarginProperty =
           DependencyProperty.Register("BorderMargin", typeof(Thickness), typeof(HeaderCtrl));

        public Thickness BorderMargin
        {
            get => (Thickness)GetValue(BorderMarginProperty);
            set => SetValue(BorderMarginProperty, value);
        }
    }
}
