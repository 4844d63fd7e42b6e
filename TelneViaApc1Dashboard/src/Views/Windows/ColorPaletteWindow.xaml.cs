/*
 * Shows the color palette view bound to the view model passed to its constructor.
 */
using System.Windows;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;

namespace TelneVia.Apc1Dashboard.Views.Windows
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
