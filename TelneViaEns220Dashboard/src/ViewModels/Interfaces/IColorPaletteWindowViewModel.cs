/*
 * Exposes an observable, replaceable collection of ColorPalette objects for the palette window.
 */
using System.Collections.ObjectModel;
using TelneVia.Ens220Dashboard.Models;

namespace TelneVia.Ens220Dashboard.ViewModels.Interfaces
{
    public interface IColorPaletteWindowViewModel
    {
        ObservableCollection<ColorPalette> ColorPalettes { get; set; }
    }
}
