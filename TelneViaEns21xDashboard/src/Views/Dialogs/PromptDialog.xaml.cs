/*
 * Shows a modal text prompt and returns the entered text, or null when the prompt is not
 * confirmed. Open builds the dialog and blocks in ShowDialog. It then reads Value only when
 * DialogResult is true. Only the Ok handler sets that value, so Cancel or closing the window makes
 * Open return null.
 */
using System.Windows;
using System.Windows.Controls;

using DialogResult = System.Windows.Forms.DialogResult;


namespace TelneVia.Ens21xDashboard.Views.Dialogs
{
    /// <summary>
    /// Interaktionslogik für PromptDialog.xaml.
    /// </summary>
    public partial class PromptDialog : Window
    {
        /// <summary>
        /// The value entered in the TextBox.
        /// </summary>
        public string Value
        {
            get { return txtValue.Text; }
        }


        public PromptDialog(string message, string title, string defaultValue = "")
        {
            InitializeComponent();

            this.Title = title;
            this.txtMessage.Text = message;

            txtValue.Text = defaultValue;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtValue.Focus();

            // Selecting a non-empty default lets the first keystroke replace it, while an empty
            // box has nothing to select.
            if (!string.IsNullOrEmpty(Value))
            {
                txtValue.SelectAll();
            }
        }

        public static string Open(string message, string title, string defaultValue = "")
        {
            PromptDialog dialog = new PromptDialog(message, title, defaultValue);
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                return dialog.Value;
            }
            else
            {
                // Returning null rather than an empty string lets callers tell a cancel apart from
                // confirming an empty box.
                return null;
            }
        }

        /// <summary>
        /// Event handler for the Ok button.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true makes Open return Value instead of null.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Event handler for the Cancel button.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set here, so ShowDialog ends with false and Open returns null.
            this.Close();
        }
    }
}
