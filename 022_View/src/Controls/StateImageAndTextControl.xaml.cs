/*
 * A WPF user control that holds an image choice and a text through two dependency properties, so
 * markup can set, style or bind them. The CLR properties only forward to the property system.
 */
namespace View.Controls
{
    using Interfaces;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for StateImageAndTextControl.xaml
    /// </summary>
    public sealed partial class StateImageAndTextControl : UserControl
    {
        #region C'tor

        /// <summary>
        /// Initializes a new instance of the <see cref="StateImageAndTextControl"/> class.
        /// </summary>
        public StateImageAndTextControl()
        {
            // Loads the content defined in the paired XAML. Named elements from that markup exist
            // only after this call.
            InitializeComponent();
        }

        #endregion C'tor

        #region dependency property

        /// <summary>
        /// The registered name "Image" must match the wrapper property's name for XAML to resolve
        /// it. Unset, it reads as default(ImagesEnum), the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register(
                $"Image",
                typeof(ImagesEnum),
                typeof(StateImageAndTextControl),
                new UIPropertyMetadata(default(ImagesEnum)));


        /// <summary>
        /// default(string) is null, so Text reads null until something sets it.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                $"Text",
                typeof(string),
                typeof(StateImageAndTextControl),
                new UIPropertyMetadata(default(string)));

        #endregion dependency property

        #region various properties

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        public ImagesEnum Image
        {
            // Bindings and styles call GetValue and SetValue directly, so code added to these
            // accessors would not run for values set that way.
            get { return (ImagesEnum)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion various properties
    }
}
