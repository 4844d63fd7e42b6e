using TelneVia.Ens220Dashboard.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;

namespace TelneVia.Ens220Dashboard.ViewModels
{
    internal class ColorPaletteWindowViewModel : IColorPaletteWindowViewModel
    {
       public ObservableCollection<ColorPalette> ColorPalettes { get; set; } = new ObservableCollection<ColorPalette>();


        public ColorPaletteWindowViewModel()
        {
            // Loading the TelneVia.Common styles as a ResourceDictionary
            var telneViaColorResources = new ResourceDictionary();
            telneViaColorResources.Source = new Uri("pack://application:,,,/TelneVia.Common;component/Styles/TelneViaColors.xaml", UriKind.Absolute);
            List<ColorPalette> dictColorPalettes = new List<ColorPalette>();

            // Go through the loaded resource dictionary and extract all color resources which have the proper naming convention:
            // Format: "Color" description (at least 1 char) + "Variant" (3 digits)
            // Example: "MyNewColor050" - Color: "MyNewColor" Variant: "050"
            foreach (var key in telneViaColorResources.Keys)
            {
                if ((key as string).Length >= (3 + 1))
                {
                    if (telneViaColorResources[key] is Color)
                    {
                        Color color = (Color)telneViaColorResources[key];

                        var name = (key as string).Substring(0, (key as string).Length - 3); // Extracting the "Color" description
                        var colorVariant = new ColorVariant((key as string).Substring((key as string).Length - 3), color); // Extracting the "Variant" description
                        var colorPalette = dictColorPalettes.Where(p => p.Name == name).FirstOrDefault(); // Searching in existing dictionary to see if a palette with the name already exists...
                        if (colorPalette == null) // ... if not add a new one
                        {
                            dictColorPalettes.Add(new ColorPalette() { Name = name, Variants = new List<ColorVariant>() { colorVariant } });
                        }
                        else //  ... if yes add variant to that palette
                        {
                            colorPalette.Variants.Add(colorVariant);
                        }
                    }
                }                
            }

            foreach (var colorPalette in dictColorPalettes)
            {
                colorPalette.Variants = colorPalette.Variants.OrderByDescending(v => v.Variant).ToList();

                ColorPalettes.Add(colorPalette);
            }
        }        
    }
}
