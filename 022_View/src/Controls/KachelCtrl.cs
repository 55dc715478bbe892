/*
 * Tile content control that adds three dependency properties its template can bind to: a brush for
 * the pressed state, the visibility of a drop indicator, and the height of a button shown on
 * hover. ToolbarWindow finds this control inside a list item during drag and drop and toggles
 * DropIndicatorVisibility to mark the drop target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace View.Controls {


    public sealed class KachelCtrl : ContentControl {

        public static readonly DependencyProperty BackgroundPressedProperty = DependencyProperty.Register(
            "BackgroundPressed", typeof(Brush), typeof(KachelCtrl));

        public Brush BackgroundPressed {
            get { return (Brush)GetValue(BackgroundPressedProperty); }
            set { SetValue(BackgroundPressedProperty, value); }
        }

        /// <summary>
        /// Defaults to Collapsed, so the indicator stays hidden until ToolbarWindow sets it Visible
        /// when a drag enters the tile.
        /// </summary>
        public static readonly DependencyProperty DropIndicatorVisibilityProperty = DependencyProperty.Register(
            "DropIndicatorVisibility", typeof(Visibility), typeof(KachelCtrl), new PropertyMetadata(Visibility.Collapsed));

        public Visibility DropIndicatorVisibility {
            get { return (Visibility)GetValue(DropIndicatorVisibilityProperty); }
            set { SetValue(DropIndicatorVisibilityProperty, value); }
        }


        public static readonly DependencyProperty HoverActivatedButtonHeightProperty = DependencyProperty.Register(
            "HoverActivatedButtonHeight", typeof(double), typeof(KachelCtrl));

        public double HoverActivatedButtonHeight {
            get { return (double)GetValue(HoverActivatedButtonHeightProperty); }
            set { SetValue(HoverActivatedButtonHeightProperty, value); }
        }
    }
}
