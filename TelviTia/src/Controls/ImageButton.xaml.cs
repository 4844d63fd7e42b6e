using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelviTia.Media.Utilities;

namespace TelviTia.Controls
{
    /// <summary>
    /// Interaction logic for ImageButton.xaml
    /// </summary>
    public partial class ImageButton : Button
    {
        #region Dependency Properties

        public static readonly DependencyProperty StrechProperty
            = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ImageButton),
                                               new PropertyMetadata(Stretch.None));

        /// <summary>
        /// Defines how a button scales with its contents
        /// </summary>
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StrechProperty); }
            set { SetValue(StrechProperty, value); }
        }

        public static readonly DependencyProperty ImageNormalProperty
            = DependencyProperty.Register("ImageNormal", typeof(ImageSource), typeof(ImageButton));

        /// <summary>
        /// Button image in its normal state
        /// </summary>
        public ImageSource ImageNormal
        {
            get { return (ImageSource)GetValue(ImageNormalProperty); }
            set { SetValue(ImageNormalProperty, value); }
        }

        public static readonly DependencyProperty ImagePressedProperty
            = DependencyProperty.Register("ImagePressed", typeof(ImageSource), typeof(ImageButton));

        /// <summary>
        /// Button image in its pressed state
        /// </summary>
        public ImageSource ImagePressed
        {
            get { return (ImageSource)GetValue(ImagePressedProperty); }
            set { SetValue(ImagePressedProperty, value); }
        }

        public static readonly DependencyProperty ImageDisabledProperty
            = DependencyProperty.Register("ImageDisabled", typeof(ImageSource), typeof(ImageButton));

        /// <summary>
        /// Button image in its disabled state
        /// </summary>
        public ImageSource ImageDisabled
        {
            get { return (ImageSource)GetValue(ImageDisabledProperty); }
            set { SetValue(ImageDisabledProperty, value); }
        }

        public static readonly DependencyProperty ImageFamilyProperty
            = DependencyProperty.Register("ImageFamily", typeof(string), typeof(ImageButton),
                                                new PropertyMetadata(OnImageFamilyChanged));

        /// <summary>
        /// Defines a family of images to use states (normal, pressed, disabled).  Setting
        /// this property will invoke loading these images based on the following naming convention:
        /// \lib\resources\images\{ImageFamily}_{state}.png where state is one of normal,pressed or disabled
        /// Use a custom string format with {0} to denote the image state in the ImageFamily.  Example: "new_{0}"
        /// </summary>
        public string ImageFamily
        {
            get { return (string)GetValue(ImageFamilyProperty); }
            set { SetValue(ImageFamilyProperty, value); }
        }

        #endregion

        #region Constructor

        public ImageButton()
        {
            InitializeComponent();
        }

        #endregion

        #region Static Dependency Callbacks

        private static void OnImageFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imageButton = d as ImageButton;

            string imageFamilyFormat = (string)e.NewValue;

            // Import Normal image
            string stateString = string.Format(imageFamilyFormat, "normal");
            imageButton.ImageNormal = ImageUtils.getImageSourceFromResource(stateString, false);

            // Import Pressed image
            stateString = string.Format(imageFamilyFormat, "pressed");
            imageButton.ImagePressed = ImageUtils.getImageSourceFromResource(stateString, false);

            // Import Disabled image
            stateString = string.Format(imageFamilyFormat, "disabled");
            imageButton.ImageDisabled = ImageUtils.getImageSourceFromResource(stateString, false);
        }

        #endregion
    }
}
