/*
 * Shows a modal text-entry dialog with a message, a title and a prefilled value. Open returns the
 * typed text when OK is pressed and null otherwise.
 */
using System.Windows;

namespace TelneVia.Ens160Dashboard.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PromptDialog.xaml
    /// </summary>
    public partial class PromptDialog : Window
    {
        public string Value => txtValue.Text;

        public PromptDialog(string message, string title, string defaultValue = "")
        {
            InitializeComponent();
            Title = title;
            txtMessage.Text = message;
            txtValue.Text = defaultValue;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtValue.Focus();
            // Selecting a prefilled value lets the first keystroke replace it. An empty box only
            // gets focus.
            if (!string.IsNullOrEmpty(Value))
                txtValue.SelectAll();
        }

        public static string Open(string message, string title, string defaultValue = "")
        {
            PromptDialog dialog = new PromptDialog(message, title, defaultValue);
            dialog.ShowDialog();
            // OK sets DialogResult to true. Cancel or closing the window leaves it not true, so
            // callers get null.
            return dialog.DialogResult == true ? dialog.Value : null;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult stays unset here, so Open treats this the same as closing the window.
            Close();
        }
    }
}
