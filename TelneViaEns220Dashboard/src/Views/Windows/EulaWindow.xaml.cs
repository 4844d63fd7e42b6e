/*
 * Shows the license agreement as RTF in a rich text box and, on accept, runs the view model's
 * accept command and closes the dialog with a true result. If loading the embedded text throws,
 * LICENSE.rtf is handed to Process.Start instead and the exception is logged, and the window still
 * opens.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using TelviTia.Shepherd.Logging;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using LicenseResources = TelneVia.Ens220Dashboard.Properties.Resources;

namespace TelneVia.Ens220Dashboard.Views.Windows
{
    /// <summary>
    /// End-user license agreement window. Accepting is mandatory.
    /// </summary>
    public partial class EulaWindow : Window
    {
        private IEulaWindowViewModel ViewModel { get => (IEulaWindowViewModel)DataContext; set => DataContext = value; }

        public EulaWindow(IEulaWindowViewModel viewModel)
        {
            InitializeComponent();
            try
            {
                // The resource string is encoded as UTF-8 bytes so the rich text box can read it
                // as a stream in RTF format.
                using (MemoryStream memoryStream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(LicenseResources.LICENSE)))
                    eulaDocument.Selection.Load(memoryStream, DataFormats.Rtf);
            }
            catch (Exception e)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("LICENSE.rtf"));
                Log.Exception(e);
            }
            ViewModel = viewModel;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AcceptLicenseCommand.Execute(null);
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
