using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelviTia.Media.Utilities;

namespace TelviTia.Controls
{
    /// <summary>
    /// Interaction logic for ImageRadioButton.xaml
    /// </summary>
    public partial class ImageRadioButton : RadioButton
    {
        #region Dependency Properties

        public static readonly DependencyProperty ImageNormalProperty
            = DependencyProperty.Register("ImageNormal", typeof(ImageSource), typeof(ImageRadioButton));

        /// <summary>
        /// Button image in its normal, inactive state
        /// </summary>
        public ImageSource ImageNormal
        {
            get { return (ImageSource)GetValue(ImageNormalProperty); }
            set { SetValue(ImageNormalProperty, value); }
        }

        public static readonly DependencyProperty ImagePressedProperty
            = DependencyProperty.Register("ImagePressed", typeof(ImageSource), typeof(ImageRadioButton));

        /// <summary>
        /// Button image in its pressed, inactive state
        /// </summary>
        public ImageSource ImagePressed
        {
            get { return (ImageSource)GetValue(ImagePressedProperty); }
            set { SetValue(ImagePressedProperty, value); }
        }

        public static readonly DependencyProperty ImageDisabledProperty
            = DependencyProperty.Register("ImageDisabled", typeof(ImageSource), typeof(ImageRadioButton));

        /// <summary>
        /// Button image in its disabled, inactive state
        /// </summary>
        public ImageSource ImageDisabled
        {
            get { return (ImageSource)GetValue(ImageDisabledProperty); }
            set { SetValue(ImageDisabledProperty, value); }
        }

        public static readonly DependencyProperty ImageActiveProperty
            = DependencyProperty.Register("ImageActive", typeof(ImageSource), typeof(ImageRadioButton));

        /// <summary>
        /// Button image in its normal, active state
        /// </summary>
        public ImageSource ImageActive
        {
            get { return (ImageSource)GetValue(ImageActiveProperty); }
            set { SetValue(ImageActiveProperty, value); }
        }

        public static readonly DependencyProperty ImageActivePressedProperty
            = DependencyProperty.Register("ImageActivePressed", typeof(ImageSource), typeof(ImageRadioButton));

        /// <summary>
        /// Button image in its pressed, active state
        /// </summary>
        public ImageSource ImageActivePressed
        {
            get { return (ImageSource)GetValue(ImageActivePressedProperty); }
            set { SetValue(ImageActivePressedProperty, value); }
        }

        public static readonly DependencyProperty ImageActiveDisabledProperty
            = DependencyProperty.Register("ImageActiveDisabled", typeof(ImageSource), typeof(ImageRadioButton));

        /// <summary>
        /// Button image in its disabled, active state
        /// </summary>
        public ImageSource ImageActiveDisabled
        {
            get { return (ImageSource)GetValue(ImageActiveDisabledProperty); }
            set { SetValue(ImageActiveDisabledProperty, value); }
        }

        public static readonly DependencyProperty ImageFamilyProperty
            = DependencyProperty.Register("ImageFamily", typeof(string), typeof(ImageRadioButton),
                                          new PropertyMetadata(OnImageFamilyChanged));

        /// <summary>
        /// Defines a family of images to use states (normal, pressed, disabled, active, active_pressed, active_disabled).  Setting
        /// this property will invoke loading these images based on the following naming convention:
        /// \lib\resources\images\{ImageFamily}_{state}.png where state is one of normal, pressed, disabled, active,
        /// active_pressed or active_disabled
        /// Use a custom string format with {0} to denote the image state in the ImageFamily.  Example: "new_{0}"
        /// </summary>
        public string ImageFamily
        {
            get { return (string)GetValue(ImageFamilyProperty); }
            set { SetValue(ImageFamilyProperty, value); }
        }

        #endregion

        #region Constructor

        public ImageRadioButton()
        {
            InitializeComponent();
        }

        #endregion

        #region Static Dependency Callbacks

        private static void OnImageFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imageButton = d as ImageRadioButton;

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

            // Import Active image
            stateString = string.Format(imageFamilyFormat, "active");
            imageButton.ImageActive = ImageUtils.getImageSourceFromResource(stateString, false);

            // Import Active Pressed image
            stateString = string.Format(imageFamilyFormat, "active_pressed");
            imageButton.ImageActivePressed = ImageUtils.getImageSourceFromResource(stateString, false);

            // Import Active Disabled image
            stateString = string.Format(imageFamilyFormat, "active_disabled");
            imageButton.ImageActiveDisabled = ImageUtils.getImageSourceFromResource(stateString, false);
        }

        #endregion
    }
}
