/*
 * Shows the About window, binding the view model passed to the constructor as its DataContext.
 */
using System.Windows;
using TelneVia.Ens21xDashboard.ViewModels.Interfaces;

namespace TelneVia.Ens21xDashboard.Views.Windows
{
	/// <summary>
    /// Interaction logic.
    /// </summary>
    public partial class AboutWindow : Window
    {
		/// <summary>
		/// Reads DataContext back by cast, so it throws if DataContext holds another type.
		/// </summary>
		private IAboutWindowViewModel ViewModel { get => (IAboutWindowViewModel)DataContext; set => DataContext = value; }

        public AboutWindow(IAboutWindowViewModel viewModel)
        {
            InitializeComponent();
			ViewModel = viewModel;
        }
    }
}
