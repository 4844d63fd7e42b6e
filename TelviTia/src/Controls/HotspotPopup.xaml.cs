using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TelviTia.Controls
{
    /// <summary>
    /// Hotspot button that displays a popup content area when clicked
    /// </summary>
    public partial class HotspotPopup : UserControl
    {
        #region Constructor

        public HotspotPopup()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the hotspot popup content is visible
        /// </summary>
        public event RoutedEventHandler PopupActivated;

        /// <summary>
        /// Raised when the hotspot popup content is no longer visible
        /// </summary>
        public event RoutedEventHandler PopupDeactivated;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the vertical offset of the content area relative to the hotspot button
        /// </summary>
        public double ContentOffsetTop { get; set; }

        /// <summary>
        /// Gets or sets the horizontal offset of the content area relative to the hotspot button
        /// </summary>
        public double ContentOffsetLeft { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the hotspot content is active
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (HotspotButton != null)
                    return HotspotButton.IsChecked == true;
                return false;
            }
            set
            {
                if (HotspotButton != null)
                    HotspotButton.IsChecked = value;
            }
        }

        /// <summary>
        /// Gets reference to the hotspot checkbox
        /// </summary>
        public CheckBox HotspotButton { get { return (CheckBox)Template.FindName("chkHotspot", this); } }

        /// <summary>
        /// Gets reference to the popup content grid
        /// </summary>
        public Grid PopupContent { get { return (Grid)Template.FindName("popupContent", this); } }

        #endregion

        #region Event Handlers

        private void chkHotspot_Changed(object sender, RoutedEventArgs e)
        {
            if (PopupContent != null)
            {
                if (IsActive)
                {
                    DoubleAnimation castAnimation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200));
                    PopupContent.BeginAnimation(UIElement.OpacityProperty, castAnimation);

                    PopupContent.Visibility = Visibility.Visible;

                    if (PopupActivated != null)
                        PopupActivated(this, e);
                }
                else
                {
                    DoubleAnimation hideAnimation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(200));
                    hideAnimation.Completed += (s, arg) =>
                    {
                        PopupContent.Visibility = Visibility.Hidden;
                        if (PopupDeactivated != null)
                            PopupDeactivated(this, e);
                    };
                    PopupContent.BeginAnimation(UIElement.OpacityProperty, hideAnimation);
                }
            }
        }

        private void popupContent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsActive = false;
        }

        #endregion
    }
}
