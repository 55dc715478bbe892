/*
 * A user control that lets the user pick a color from a combo box filled with ColorViewModel
 * entries. The constructor fills the list once the XAML parts exist. SelectedColor and
 * SelectedBrush are dependency properties that keep each other in step through their change
 * callbacks. A new color that is not yet listed is appended to the combo box, and every change of
 * SelectedColor ends by raising the bubbling ColorChanged routed event. A checkered brush is built
 * once and shared through a static property.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;

namespace View.Controls
{
    /// <summary>
    /// Interaction logic for ComboColorPicker.xaml
    /// </summary>
    public sealed partial class ComboColorPicker : UserControl
    {
        #region Public Constructors

        public ComboColorPicker()
        {
            InitializeComponent();

            // This must run after InitializeComponent, because it fills comboBox, which the XAML
            // creates.
            InitializeColors();
        }

        #endregion Public Constructors

        #region Public Properties

        #region SelectedColor

        /// <summary>
        /// Identifies the SelectedColor dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty
            = DependencyProperty.Register("SelectedColor",
            typeof(Color),
            typeof(ComboColorPicker),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSelectedColorChanged)));

        /// <summary>
        /// Gets or sets the color shown in the collapsed picker portion.
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Skips the case where the old and new colors are equal. If no combo box item already
        /// holds the new color, it appends one whose name comes from Color.ToString(). It then
        /// mirrors the color into SelectedBrush and raises ColorChanged with the old and new
        /// values.
        /// </summary>
        private static void OnSelectedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ComboColorPicker picker = obj as ComboColorPicker;

            Color newColor = (Color)args.NewValue;
            Color oldColor = (Color)args.OldValue;

            if (newColor == oldColor)
                return;

            // The color is appended only when the current selection does not already carry it and
            // ColorExistsInCombobox finds no match, so a color is not listed twice.
            ColorViewModel currentModel = picker.comboBox.SelectedValue as ColorViewModel;

            if (currentModel == null || currentModel.Color != newColor)
            {
                // If color doesn't exist in the combobox
                if (!picker.ColorExistsInCombobox(newColor))
                {
                    // Add new color to the combobox
                    picker.AddColorToComboBox(newColor, newColor.ToString());
                }
            }

            // This fires OnSelectedBrushChanged, which finds the brush color equal to
            // SelectedColor and stops, so the two callbacks do not loop.
            picker.SelectedBrush = new SolidColorBrush(newColor);

            picker.OnColorChanged(oldColor, newColor);
        }

        /// <summary>
        /// A linear scan that compares full ARGB values, so Color.FromArgb(128, 0, 0, 0) does not
        /// match Colors.Black. Items that are not ColorViewModel, such as the Separator, are
        /// skipped.
        /// </summary>
        private Boolean ColorExistsInCombobox(Color color)
        {
            foreach (Object item in comboBox.Items)
            {
                ColorViewModel model = item as ColorViewModel;

                if (model == null)
                    continue;

                if (model.Color == color)
                    return true;
            }

            return false;
        }

        #endregion SelectedColor

        #region SelectedBrush Property

        /// <summary>
        /// Identifies the SelectedBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty
            = DependencyProperty.Register("SelectedBrush",
            typeof(Brush),
            typeof(ComboColorPicker),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSelectedBrushChanged)));

        /// <summary>
        /// Gets or sets the brush shown in the collapsed picker portion.
        /// </summary>
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        /// <summary>
        /// The direct casts accept only a SolidColorBrush. Any other brush type makes the cast
        /// throw.
        /// </summary>
        private static void OnSelectedBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ComboColorPicker picker = (ComboColorPicker)obj;

            SolidColorBrush brush = (SolidColorBrush)args.NewValue;

            // This equality guard ends the round trip in which color sets brush and brush sets
            // color. Setting SelectedColor here sends control through OnSelectedColorChanged,
            // which writes an equal brush back.
            if (picker.SelectedColor != brush.Color)
            {
                picker.SelectedColor = brush.Color;
            }
        }

        #endregion SelectedBrush Property

        #region ColorChanged Event

        /// <summary>
        /// Identifies the ColorChanged routed event.
        /// </summary>
        public static readonly RoutedEvent ColorChangedEvent =
            EventManager.RegisterRoutedEvent("ColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ComboColorPicker));

        /// <summary>
        /// Occurs when the selected color changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Color> ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }

        #endregion ColorChanged Event

        #region CheckerBrush

        /// <summary>
        /// Built once during type initialization and shared by every instance of the control.
        /// </summary>
        private static Brush checkerBrush = CreateCheckerBrush();

        /// <summary>
        /// Gets the checkered background brush.
        /// </summary>
        public static Brush CheckerBrush
        {
            get { return checkerBrush; ; }
        }

        #endregion CheckerBrush

        #endregion Public Properties

        #region Public Methods

        #region InitializeColors

        /// <summary>
        /// Loads the setting in a typical color picker.
        /// </summary>
        public void InitializeColors()
        {
            // Clearing first lets the method be called again without duplicating entries.
            comboBox.Items.Clear();

            // Add the typical colors
            AddColorToComboBox(Colors.Black, "Black");
            // The fixed list holds 19 entries before the separator: 14 named colors and 5
            // half-transparent ones.
            AddColorToComboBox(Colors.Gray, "Gray");
            AddColorToComboBox(Colors.LightGray, "LightGray");
            AddColorToComboBox(Colors.White, "White");
            AddColorToComboBox(Colors.Transparent, "Transparent");

            AddColorToComboBox(Colors.Red, "Red");
            AddColorToComboBox(Colors.Green, "Green");
            AddColorToComboBox(Colors.Blue, "Blue");
            AddColorToComboBox(Colors.Cyan, "Cyan");
            AddColorToComboBox(Colors.Magenta, "Magenta");

            AddColorToComboBox(Colors.Yellow, "Yellow");
            AddColorToComboBox(Colors.Purple, "Purple");
            AddColorToComboBox(Colors.Orange, "Orange");
            AddColorToComboBox(Colors.Brown, "Brown");

            // An alpha of 128 out of 255 gives about half opacity over the RGB value that follows.
            AddColorToComboBox(Color.FromArgb(128, 0, 0, 0), "50% Black");
            AddColorToComboBox(Color.FromArgb(128, 255, 255, 255), "50% White");
            AddColorToComboBox(Color.FromArgb(128, 255, 0, 0), "50% Red");
            AddColorToComboBox(Color.FromArgb(128, 0, 255, 0), "50% Green");
            AddColorToComboBox(Color.FromArgb(128, 0, 0, 255), "50% Blue");

            // Add separator between typical colors and all the named colors
            Int32 index = comboBox.Items.Add(new Separator());

            // Add all the named colors
            Type type = typeof(Colors);
            // The properties of Colors are its static named colors. Because of this, colors such
            // as Black and Red appear both above and below the separator.
            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo pinfo in properties)
            {
                // Each property is static and has no index, so both arguments are null. A name
                // such as "AliceBlue" is shown as "Alice Blue".
                AddColorToComboBox((Color)pinfo.GetValue(null, null), pinfo.Name);
            }

            // With this path set, SelectedValue reports the Color property of the selected item
            // rather than the item itself.
            comboBox.SelectedValuePath = "Color";
        }

        #endregion InitializeColors

        #endregion Public Methods

        #region Protected Methods

        #region ColorChanged Event Raising

        /// <summary>
        /// Raises the ColorChanged event.
        /// </summary>
        protected void OnColorChanged(Color oldValue, Color newValue)
        {
            // RoutedEvent must be set on the args before RaiseEvent, or WPF rejects the call.
            RoutedPropertyChangedEventArgs<Color> args =
                new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue);

            args.RoutedEvent = ComboColorPicker.ColorChangedEvent;

            RaiseEvent(args);
        }

        #endregion ColorChanged Event Raising

        #endregion Protected Methods

        #region Private Methods

        #region AddColorToCombobox

        /// <summary>
        /// Builds a ColorViewModel and appends it at the end of the combo box items, so the order
        /// of calls is the display order.
        /// </summary>
        private void AddColorToComboBox(Color color, String name)
        {
            // Names from Color.ToString() start with "#" and are a hex string, which is kept as
            // is. The ordinal comparison makes this test independent of culture.
            if (!name.StartsWith("#", StringComparison.Ordinal))
            {
                name = InsertSpaceBeforeUpperCase(name);
            }

            ColorViewModel model = new ColorViewModel
            {
                Color = color,
                Name = name
            };

            Int32 index = comboBox.Items.Add(model);
        }

        /// <summary>
        /// Puts a space before every uppercase character except the first one. For example,
        /// "LightGray" finds 'G' at index 5 and becomes "Light Gray".
        /// </summary>
        private static string InsertSpaceBeforeUpperCase(string str)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < str.Length; ++i)
            {
                if (i > 0 && char.IsUpper(str[i]))
                {
                    sb.Append(" ");
                }
                sb.Append(str[i]);
            }
            return sb.ToString();
        }
        #endregion AddColorToCombobox

        #region CreateCheckerBrush

        /// <summary>
        /// Creates a checkered background brush.
        /// </summary>
        public static Brush CreateCheckerBrush()
        {
            // Create a new DrawingBrush as a checkered pattern
            DrawingBrush checkerBrush = new DrawingBrush();

            // Create a drawing group that lays out checkered pattern  
            DrawingGroup patternDrawingGroup = new DrawingGroup();

            // Create white background
            GeometryDrawing whiteBackground = new GeometryDrawing(Brushes.White, null,
                new RectangleGeometry(new Rect(0, 0, 8, 8)));

            // Create a geometry group containing the black rects
            GeometryGroup checkGeometry = new GeometryGroup();
            // Two 4x4 black squares sit at the top-left and bottom-right of the 8x8 white square,
            // which forms one 2x2 checker cell.
            checkGeometry.Children.Add(new RectangleGeometry(new Rect(0, 0, 4, 4)));
            checkGeometry.Children.Add(new RectangleGeometry(new Rect(4, 4, 4, 4)));

            GeometryDrawing checkDrawing = new GeometryDrawing(Brushes.Black, null, checkGeometry);

            // Add the GeometryDrawings to the drawing group            
            patternDrawingGroup.Children.Add(whiteBackground);
            // The white square is added first and black second, so the black squares are drawn
            // over the white background.
            patternDrawingGroup.Children.Add(checkDrawing);

            // Assign the drawing group to the brush
            checkerBrush.Drawing = patternDrawingGroup;

            // Set the DrawingBrush as scaled checkered pattern
            checkerBrush.Viewport = new Rect(0, 0, .5, .5);
            // The viewport is relative to the painted area by default. A 0.5 x 0.5 tile therefore
            // repeats twice across each axis.
            checkerBrush.TileMode = TileMode.Tile;

            return checkerBrush;
        }

        #endregion CreateCheckerBrush

        #endregion Private Methods
    }

    /// <summary>
    /// The item type of the combo box. SelectedValuePath points at its Color property, and Name is
    /// the display text.
    /// </summary>
    public sealed class ColorViewModel
    {
        public ColorViewModel()
        {
        }
        public Color Color { get; set; }

        public Brush Brush
        {
            // Each read builds a new SolidColorBrush from the current Color.
            get { return new SolidColorBrush(Color); }
        }

        public string Name { get; set; }
    }
}
