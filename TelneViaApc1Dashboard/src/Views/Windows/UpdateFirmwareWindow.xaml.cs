/*
 * Lets the user pick a firmware file and follow an update run by the view model. A file chosen
 * through the dialog service goes into the view model's CurrentFile. The window brings itself to
 * the front when UpdateCompleted is raised. It refuses to close while the view model reports
 * IsBusy, and drops its UpdateCompleted handler only when a close goes ahead.
 */
using System;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using System.Windows;
using TelviTia.Shepherd.Logging;
using System.ComponentModel;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Apc1Dashboard.Views.Windows
{
    /// <summary>
    /// Window for getting a new firmware from the user.
    /// </summary>
    public partial class UpdateFirmwareWindow : Window
    {
        private IUpdateFirmwareWindowViewModel ViewModel
        {
            get => (IUpdateFirmwareWindowViewModel)DataContext;
            set => DataContext = value;
        }

        protected IDialogService DialogService { get; }

        /// <summary>
        /// Default initialization only used by application to start from here.
        /// </summary>
        public UpdateFirmwareWindow(IUpdateFirmwareWindowViewModel viewModel, IDialogService dialogService)
        {
            InitializeComponent();
            DialogService = dialogService;
            ViewModel = viewModel;
            // Removed in Window_Closing once a close is allowed.
            ViewModel.UpdateCompleted += OnUpdateCompleted;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = ViewModel.IsBusy; // cancel closing if update is in progress
            if (!e.Cancel)
                ViewModel.UpdateCompleted -= OnUpdateCompleted;
        }

        private void OnUpdateCompleted(object sender, EventArgs e)
        {
            Activate(); // focus on completion
        }

        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string file = DialogService.OpenFile(
                    Localization.Strings.DialogOpenFirmwareFileTitle, 
                    Localization.Strings.DialogOpenFirmwareFileFilter
                );

                // DialogService gives null when the user cancels; a blank path leaves CurrentFile
                // unchanged.
                if (!string.IsNullOrWhiteSpace(file))
                    ViewModel.CurrentFile = file;
            }
            catch (Exception ex)
            {
                // Errors from the dialog or from setting CurrentFile are only logged.
                Log.Exception(ex);
            }
        }
    }
}
