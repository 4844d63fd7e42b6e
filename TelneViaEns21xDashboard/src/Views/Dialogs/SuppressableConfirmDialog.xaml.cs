using System.Windows;
using System.Windows.Controls;

using TelviTia.Media.Utilities;

using DialogResult = System.Windows.Forms.DialogResult;


namespace TelneVia.Ens21xDashboard.Views.Dialogs
{
    /// <summary>
    /// Interaktionslogik für SuppressableConfirmDialog.xaml.
    /// </summary>
    public partial class SuppressableConfirmDialog : Window
    {
        /// <summary>
        /// The state of the ChcekBox.
        /// </summary>
        public bool SuppressValue
        {
            get { return (chkSuppress.IsChecked == true); }
        }


        /// <summary>
        /// Creates a confirm dialog with a CheckBox to suppress further prompts.
        /// </summary>
        public SuppressableConfirmDialog(string message, string title, System.Drawing.Icon icon, bool defaultValue = false, string suppressText = null)
        {
            InitializeComponent();

            this.Title = title;
            this.txtMessage.Text = message;

            imgIcon.Source = ImageUtils.getImageSourceFromIcon(icon);

            chkSuppress.IsChecked = defaultValue;

            if (!string.IsNullOrWhiteSpace(suppressText))
            {
                chkSuppress.Content = suppressText;
            }
        }


        /// <summary>
        /// Opens the dialog and returns the state of the CheckBox if the dialog has been confirmed, otherwise null.
        /// </summary>
        public static bool? Open(string message, string title, System.Drawing.Icon icon, bool defaultValue = false, string suppressText = null)
        {
            SuppressableConfirmDialog dialog = new SuppressableConfirmDialog(message, title, icon, defaultValue, suppressText);
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                return dialog.SuppressValue;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Event handler for the Ok button.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Event handler for the Cancel button.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
