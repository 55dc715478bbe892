/*
 * A ContentControl that adds a PinButtonVisibility dependency property, collapsed by default, for
 * a template or style to bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace View.Controls
{
    public sealed class ContentCtrl : ContentControl
    {
        public ContentCtrl()
        {

        }

        #region Dependency Properties
        /// <summary>
        /// Description: Dependency Properties for Pin Button
        /// </summary>
        public static readonly DependencyProperty PinButtonVisibilityProperty =
            DependencyProperty.Register("PinButtonVisibility", typeof(Visibility), typeof(ContentCtrl), new UIPropertyMetadata(System.Windows.Visibility.Collapsed));
        #endregion

        #region CLR Properties
        /// <summary>
        /// A CLR wrapper over the dependency property. Values set here go through the property
        /// system, so styles and bindings can also drive it.
        /// </summary>
        public Visibility PinButtonVisibility
        {
            get { return (Visibility)GetValue(PinButtonVisibilityProperty); }
            set { SetValue(PinButtonVisibilityProperty, value); }
        }
        #endregion
    }
}
