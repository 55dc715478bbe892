/*
 * A ScrollViewer that swaps its whole Style between two supplied styles when IsScrollerLeft
 * changes: true applies ScrollerLeftStyle and false applies ScrollerRightStyle. The swap happens
 * only in the change callback, so the two styles must be set before IsScrollerLeft changes. A
 * style assigned later is not applied until the flag changes again. IsScrollerLeft defaults to
 * false, so assigning false at start applies nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace View.Controls
{
    public sealed class CustomScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty ScrollerLeftStyleProperty =
            DependencyProperty.Register("ScrollerLeftStyle", typeof(Style), typeof(CustomScrollViewer));

        public static readonly DependencyProperty ScrollerRightStyleProperty =
           DependencyProperty.Register("ScrollerRightStyle", typeof(Style), typeof(CustomScrollViewer));

        public static readonly DependencyProperty IsScrollerLeftProperty = DependencyProperty.Register("IsScrollerLeft", typeof(bool),
    typeof(CustomScrollViewer), new UIPropertyMetadata(IsScrollerLeftChanged));

        private static void IsScrollerLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomScrollViewer controls = (CustomScrollViewer)d;

            if (e.NewValue == null)
                return;

            bool current = (bool)e.NewValue;
            // The callback is static, so the instance is recovered from d to apply the style.
            controls.SetScrollerAlignment(current);
        }

        public Style ScrollerLeftStyle
        {
            get => (Style)GetValue(ScrollerLeftStyleProperty);
            set => SetValue(ScrollerLeftStyleProperty, value);
        }

        public Style ScrollerRightStyle
        {
            get => (Style)GetValue(ScrollerRightStyleProperty);
            set => SetValue(ScrollerRightStyleProperty, value);
        }

        public bool IsScrollerLeft
        {
            get => (bool)GetValue(IsScrollerLeftProperty);
            set => SetValue(IsScrollerLeftProperty, value);
        }

        void SetScrollerAlignment(bool isLeft)
        {
            // If the chosen style is null, Style is cleared and the default ScrollViewer look
            // returns.
            if (isLeft)
                Style = ScrollerLeftStyle;
            else
                Style = ScrollerRightStyle;

        }
    }
}
