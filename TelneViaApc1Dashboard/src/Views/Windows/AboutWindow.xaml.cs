/*
 * Shows the about view with the injected view model as its DataContext; the private ViewModel
 * property reads and writes that same DataContext and casts it back to the interface.
 */
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using System.Windows;

namespace TelneVia.Apc1Dashboard.Views.Windows
{
    /// <summary>
    /// Simple window showing basic information about the app.
    /// </summary>
    public partial class AboutWindow : Window
    {
        private IAboutWindowViewModel ViewModel { get => (IAboutWindowViewModel)DataContext; set => DataContext = value; }

        public AboutWindow(IAboutWindowViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }
    }
}
