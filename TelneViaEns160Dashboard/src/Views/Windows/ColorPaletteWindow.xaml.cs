/*
 * Code-behind for the color palette window; it binds whatever view model it receives as its data
 * context.
 */
using System.Windows;
using TelneVia.Ens160Dashboard.ViewModels.Interfaces;

namespace TelneVia.Ens160Dashboard.Views.Windows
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
