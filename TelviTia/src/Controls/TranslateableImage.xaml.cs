/*
 * An Image that adds two string dependency properties, RelativePath and ResourceName, which can be
 * set from XAML, bound or styled. The shown code only stores them and does not load a Source from
 * them.
 */
using System.Windows;
using System.Windows.Controls;


namespace TelviTia.Controls
{
    /// <summary>
    /// Interaktionslogik für TranslateableImage.xaml
    /// </summary>
    public partial class TranslateableImage : Image
    {
        public static readonly DependencyProperty RelativePathProperty = DependencyProperty.Register("RelativePath", typeof(string), typeof(TranslateableImage));
        public static readonly DependencyProperty ResourceNameProperty = DependencyProperty.Register("ResourceName", typeof(string), typeof(TranslateableImage));

        public TranslateableImage()
        {
            InitializeComponent();         
        }

        /// <summary>
        /// The wrappers go straight to GetValue and SetValue, so bindings that set the dependency
        /// property directly skip any logic placed here.
        /// </summary>
        public string RelativePath
        {
            get
            {
                return (string)GetValue(RelativePathProperty);
            }
            set
            {
                SetValue(RelativePathProperty, value);
            }
        }

        public string ResourceName
        {
            get
            {
                return (string)GetValue(ResourceNameProperty);
            }
            set
            {
                SetValue(ResourceNameProperty, value);
            }
        }
    }
}
