/*
 * Modal text-entry dialog: Open builds it with a message, title and default text, shows it, and
 * returns the typed text after OK or null otherwise.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Ens220Dashboard.Views.Dialogs
{
    /// <summary>
    /// Logic for PromptDialog.xaml
    /// </summary>
    public partial class PromptDialog : Window
    {
        public string Value
        {
            get { return txtValue.Text; }
        }

        public PromptDialog(string message, string title, string defaultValue = "")
        {
            this.InitializeComponent();

            this.Title = title;
            this.txtMessage.Text = message;
            this.txtValue.Text = defaultValue;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtValue.Focus();

            // With a default such as "abc" all three characters are selected, so typing replaces
            // them; an empty box just gets the caret.
            if (!string.IsNullOrEmpty(this.Value))
                this.txtValue.SelectAll();
        }

        public static string Open(string message, string title, string defaultValue = "")
        {
            var dlg = new PromptDialog(message, title, defaultValue);
            dlg.ShowDialog();

            // Only OK sets DialogResult to true, so Cancel returns null, which callers can tell
            // apart from an empty string confirmed with OK.
            if (dlg.DialogResult == true)
            {
                return dlg.Value;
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
