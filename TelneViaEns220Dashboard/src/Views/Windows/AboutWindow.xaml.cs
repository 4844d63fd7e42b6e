/*
 * Code-behind for a WPF window that takes its view model in the constructor and makes it the data
 * context for the XAML bindings.
 */
using System.Windows;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;

namespace TelneVia.Ens220Dashboard.Views.Windows
{
	/// <summary>
    /// Interaction logic.
    /// </summary>
    public partial class AboutWindow : Window
    {
		/// <summary>
		/// The getter casts DataContext, so it throws if something other than this view model was
		/// set as the context.
		/// </summary>
		private IAboutWindowViewModel ViewModel { get => (IAboutWindowViewModel)DataContext; set => DataContext = value; }

        public AboutWindow(IAboutWindowViewModel viewModel)
        {
            InitializeComponent();
			ViewModel = viewModel;
        }
    }
}
