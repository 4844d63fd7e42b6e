/*
 * Shows the color palette window, binding the injected view model as DataContext after the XAML
 * loads.
 */
using System.Windows;
using TelneVia.Ens21xDashboard.ViewModels.Interfaces;

namespace TelneVia.Ens21xDashboard.Views.Windows
{
	public partial class ColorPaletteWindow : Window
    {
		public ColorPaletteWindow(IColorPaletteWindowViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
		}
	}
}
