/*
 * Builds the data for a debug window listing the chart colour palettes. It loads the shared colour
 * resource dictionary and groups every Color entry into a palette, using the key minus its last
 * three characters. Those three characters become the variant name. Each palette's variants are
 * sorted in descending order before the palette is added to the bound collection, once, in the
 * constructor.
 */
using TelneVia.Apc1Dashboard.Models;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace TelneVia.Apc1Dashboard.ViewModels
{
    /// <summary>
    /// View model of the debug Window to show all avaiable colors used for chart coloring 
    /// </summary>
    internal class ColorPaletteWindowViewModel : IColorPaletteWindowViewModel
    {
        /// <summary>
        /// Gets or sets a list of <value>ColorPalette</value> objects to show in the <see cref="TelneVia.Apc1Dashboard.Views.ColorPaletteWindow"/> itemsControl.
        /// </summary>
        public ObservableCollection<ColorPalette> ColorPalettes { get; set; } = new ObservableCollection<ColorPalette>();

        /// <summary>
        /// Initialize a new instance of <see cref="ColorPaletteWindowViewModel"/>
        /// </summary>
        public ColorPaletteWindowViewModel()
        {
            // Load the shared color resources into a separate dictionary
            var ccs = new ResourceDictionary();
            // The pack URI loads the XAML dictionary from the TelneVia.Common assembly, and the
            // resources are available as soon as Source is set.
            ccs.Source = new Uri("pack://application:,,,/TelneVia.Common;component/Styles/TelneViaColors.xaml", UriKind.Absolute);

            // group the colors by palette name, the last three characters of a key name the variant
            List<ColorPalette> all = new List<ColorPalette>();

            // Only string keys longer than three characters whose value is a Color are used.
            // Shorter keys and non-colour resources are skipped, because slicing off three
            // characters would leave no palette name.
            foreach (var lightBlue in from lightBlue in ccs.Keys.OfType<string>().Where(p => p.Length > 3) where ccs[lightBlue] is Color select lightBlue)
            {
                Color color = (Color)ccs[lightBlue];
                // For a key such as "Accent100", the group becomes "Accent" and the variant
                // becomes "100".
                var group = lightBlue.Substring(0, lightBlue.Length - 3);
                ColorVariant variant = new ColorVariant(lightBlue.Substring(lightBlue.Length - 3), color);
                // A linear search by name. The first key of a group creates the palette, and later
                // keys append to its variant list.
                ColorPalette item = all.Where(p => p.Name == group).FirstOrDefault();
                if (item == null)
                {
                    all.Add(new ColorPalette() { Name = group, Variants = new List<ColorVariant>() { variant } });
                }
                else
                    item.Variants.Add(variant);
            }

            foreach (ColorPalette item in all)
            {
                // Sorting descending by Variant means that, for example, "900" is listed before
                // "100". The list is replaced rather than sorted in place.
                item.Variants = item.Variants.OrderByDescending(v => v.Variant).ToList();
                ColorPalettes.Add(item);
            }
        }
    }
}
