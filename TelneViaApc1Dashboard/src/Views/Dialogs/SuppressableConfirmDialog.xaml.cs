/*
 * Shows a modal confirmation with a message, a title, a system icon turned into a WPF image and a
 * check box. Open returns the check box state when OK was pressed, and null when the window was
 * closed any other way.
 */
using System.Windows;

namespace TelneVia.Apc1Dashboard.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SuppressableConfirmDialog.xaml
    /// </summary>
    public partial class SuppressableConfirmDialog : Window
    {
        public SuppressableConfirmDialog(string message, string title, System.Drawing.Icon icon, bool defaultValue = false, string suppressText = null)
        {
            InitializeComponent();
            Title = title;
            txtMessage.Text = message;
            imgIcon.Source = TelviTia.Media.Utilities.ImageUtils.getImageSourceFromIcon(icon);
            chkSuppress.IsChecked = defaultValue;
            // A blank suppressText keeps the check box content set in XAML.
            if (!string.IsNullOrWhiteSpace(suppressText))
                chkSuppress.Content = suppressText;
        }

        public static bool? Open(string message, string title, System.Drawing.Icon icon, bool defaultValue = false, string suppressText = null)
        {
            SuppressableConfirmDialog dialog = new SuppressableConfirmDialog(message, title, icon, defaultValue, suppressText);
            dialog.ShowDialog();
            // DialogResult stays null unless btnOk_Click set it, so Cancel and the close box both
            // give null; OK with the box checked gives true, and OK with it unchecked gives false.
            return dialog.DialogResult == true ? dialog.SuppressValue : (bool?)null;
        }

        public bool SuppressValue => chkSuppress.IsChecked == true;

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset, so Open returns null.
            Close();
        }
    }
}
