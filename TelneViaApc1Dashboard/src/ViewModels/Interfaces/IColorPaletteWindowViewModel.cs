/*
 * Palette window view model exposing a settable observable collection of color palettes.
 */
using TelneVia.Apc1Dashboard.Models;
using System.Collections.ObjectModel;

namespace TelneVia.Apc1Dashboard.ViewModels.Interfaces
{
    public interface IColorPaletteWindowViewModel
    {
        ObservableCollection<ColorPalette> ColorPalettes { get; set; }
    }
}
