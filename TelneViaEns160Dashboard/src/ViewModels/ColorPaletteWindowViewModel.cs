using TelneVia.Ens160Dashboard.Models;
using TelneVia.Ens160Dashboard.ViewModels.Interfaces;
using System.Collections.ObjectModel;



using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace TelneVia.Ens160Dashboard.ViewModels
{
    internal class ColorPaletteWindowViewModel : IColorPaletteWindowViewModel
    {
        public ObservableCollection<ColorPalette> ColorPalettes { get; set; } = new ObservableCollection<ColorPalette>();



        public ColorPaletteWindowViewModel()
        {
            // Get all colors from TelneViaColors.xaml
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("pack://application:,,,/TelneVia.Common;component/Styles/TelneViaColors.xaml");

            // Find all colors
            // NOTE: These are the current naming conventions in TelneViaColors.xaml
            // - Colors end with *##. E.g. *000, *050, etc.
            // - The name of the corresponding color palette is the remainder. E.g. Brand_Blue_000 => Brand_Blue
            List<ColorPalette> colorPalettes = new List<ColorPalette>();
            foreach (string key in dict.Keys)
            {
                // Check reference to color key length > 3 to not get the SolidColorBrushes
                if (key.Length > 3 && dict[key] is Color color)
                {
                    string paletteName = key.Substring(0, key.Length - 3);
                    string variantString = key.Substring(key.Length - 3);

                    // Create color variant and add to the corresponding color palette
                    ColorVariant colorVariant = new ColorVariant(variantString, color);
                    ColorPalette colorPalette = colorPalettes.Where(p => p.Name == paletteName).FirstOrDefault();
                    if (colorPalette == null)
                    {
                        colorPalettes.Add(new ColorPalette() { Name = paletteName, Variants = new List<ColorVariant>() { colorVariant } });
                    }
                    else
                    {
                        colorPalette.Variants.Add(colorVariant);
                    }
                }
            }

            // Sort all color palettes by variant and add them to the view model
            foreach (ColorPalette colorPalette in colorPalettes)
            {
                colorPalette.Variants = colorPalette.Variants.OrderByDescending(v => v.Variant).ToList();
                ColorPalettes.Add(colorPalette);
            }
        }
    }
}
