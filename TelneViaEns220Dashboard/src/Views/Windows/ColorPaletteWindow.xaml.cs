/*
 * Code-behind for a WPF window that loads its XAML and binds it to the colour palette view model
 * passed in.
 */
using System.Windows;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;

namespace TelneVia.Ens220Dashboard.Views.Windows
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
