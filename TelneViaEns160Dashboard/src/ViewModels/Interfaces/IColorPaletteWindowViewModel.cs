/*
 * A settable, observable collection of color palettes that the color palette window binds to.
 */
using TelneVia.Ens160Dashboard.Models;
using System.Collections.ObjectModel;

namespace TelneVia.Ens160Dashboard.ViewModels.Interfaces
{
    public interface IColorPaletteWindowViewModel
    {
        ObservableCollection<ColorPalette> ColorPalettes { get; set; }
    }
}
