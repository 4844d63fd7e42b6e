/*
 * Shows application information by binding the window to the injected about view model.
 */
using TelneVia.Ens160Dashboard.ViewModels.Interfaces;
using System.Windows;

namespace TelneVia.Ens160Dashboard.Views.Windows
{
    /// <summary>
    /// Simple window showing basic information about the app.
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// The view model is kept only as the DataContext, so bindings and this property always
        /// refer to the same object.
        /// </summary>
        private IAboutWindowViewModel ViewModel { get => (IAboutWindowViewModel)DataContext; set => DataContext = value; }

        public AboutWindow(IAboutWindowViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }
    }
}
