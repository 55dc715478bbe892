/*
 * A ContentControl whose dependency properties describe the size and style of a hover-activated
 * button and the visibility of a pin button, for its template to bind to. The pin button is
 * Visible by default here.
 */
using System.Windows;
using System.Windows.Controls;

namespace View.Controls
{
    /// <summary>
    /// Description: Custom list Item
    /// </summary>
    public sealed class ListItemCtrl : ContentControl
    { 
        public ListItemCtrl()
        {

        }

        #region Dependency Properties
        /// <summary>
        /// Description: Dependency Properties for CustomButton
        /// </summary>
        public static readonly DependencyProperty HoverActivatedButtonWidthProperty =
               DependencyProperty.Register("HoverActivatedButtonWidth", typeof(double), typeof(ListItemCtrl));

        /// <summary>
        /// Registered without metadata, so this property and HoverActivatedButtonWidth default to
        /// 0.0.
        /// </summary>
        public static readonly DependencyProperty HoverActivatedButtonHeightProperty =
                 DependencyProperty.Register("HoverActivatedButtonHeight", typeof(double), typeof(ListItemCtrl));

        /// <summary>
        /// Registered without metadata, so the default style value is null.
        /// </summary>
        public static readonly DependencyProperty HoverActivatedButtonStyleProperty =
                DependencyProperty.Register("HoverActivatedButtonStyle", typeof(Style), typeof(ListItemCtrl));

        /// <summary>
        /// Description: Dependency Properties for Pin Button
        /// </summary>
        public static readonly DependencyProperty PinButtonVisibilityProperty =
            DependencyProperty.Register("PinButtonVisibility", typeof(Visibility), typeof(ListItemCtrl), new UIPropertyMetadata(System.Windows.Visibility.Visible));
        #endregion

        #region CLR Properties
        /// <summary>
        /// A CLR wrapper for HoverActivatedButtonWidthProperty. Its value is 0.0 unless a style,
        /// binding or caller sets it.
        /// </summary>
        public double HoverActivatedButtonWidth
        {
            get { return (double)GetValue(HoverActivatedButtonWidthProperty); }
            set { SetValue(HoverActivatedButtonWidthProperty, value); }
        }

        public double HoverActivatedButtonHeight
        {
            get { return (double)GetValue(HoverActivatedButtonHeightProperty); }
            set { SetValue(HoverActivatedButtonHeightProperty, value); }
        }

        /// <summary>
        /// A CLR wrapper over the style dependency property. Its value stays null until something
        /// sets it.
        /// </summary>
        public Style HoverActivatedButtonStyle
        {
            get { return (Style)GetValue(HoverActivatedButtonStyleProperty); }
            set { SetValue(HoverActivatedButtonStyleProperty, value); }
        }

        /// <summary>
        /// Unlike the same property on ContentCtrl, this one defaults to Visible.
        /// </summary>
        public Visibility PinButtonVisibility
        {
            get { return (Visibility)GetValue(PinButtonVisibilityProperty); }
            set { SetValue(PinButtonVisibilityProperty, value); }
        }
        #endregion
    }
}
