/*
 * Exposes a settable observable collection of color palettes for a window to bind to.
 */
using System.Collections.ObjectModel;

using TelneVia.Ens21xDashboard.Models;


namespace TelneVia.Ens21xDashboard.ViewModels.Interfaces
{
    public interface IColorPaletteWindowViewModel
    {
        ObservableCollection<ColorPalette> ColorPalettes { get; set; }
    }
}
