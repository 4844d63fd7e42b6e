/*
 * Confirmation dialog with an icon and a suppress check box; Open yields null when not confirmed,
 * otherwise the check box state, giving callers three outcomes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelviTia.Media.Utilities;

namespace TelneVia.Ens220Dashboard.Views.Dialogs
{
    /// <summary>
    /// Logic for SuppressableConfirmDialog.xaml
    /// </summary>
    public partial class SuppressableConfirmDialog : Window
    {
        public bool SuppressValue
        {
            // IsChecked is a bool?, so comparing with true maps both unchecked and null to false.
            get { return this.chkSuppress.IsChecked == true; }
        }

        public SuppressableConfirmDialog(string message, string title, System.Drawing.Icon icon, bool defaultValue = false, string suppressText = null)
        {
            this.InitializeComponent();

            this.Title = title;
            this.txtMessage.Text = message;
            // The System.Drawing.Icon is passed through ImageUtils.getImageSourceFromIcon to get a
            // source for the WPF image.
            this.imgIcon.Source = ImageUtils.getImageSourceFromIcon(icon);
            this.chkSuppress.IsChecked = defaultValue;

            // A null or whitespace suppressText keeps the check box label from the XAML.
            if (!string.IsNullOrWhiteSpace(suppressText))
            {
                this.chkSuppress.Content = suppressText;
            }
        }

        public static bool? Open(string message, string title, System.Drawing.Icon icon, bool defaultValue = false, string suppressText = null)
        {
            var dlg = new SuppressableConfirmDialog(message, title, icon, defaultValue, suppressText);
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                // Example: OK with the box ticked returns true, OK unticked returns false, and
                // Cancel returns null.
                return dlg.SuppressValue;
            }
            else
            {
                return null;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
