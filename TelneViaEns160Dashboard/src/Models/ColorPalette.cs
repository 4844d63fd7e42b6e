/*
 * Data holders for named color palettes. Each palette lists numbered color variants, and each
 * variant exposes its color as a text code in the "#AARRGGBB" form that Color.ToString produces.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace TelneVia.Ens160Dashboard.Models
{
    public class ColorPalette
    {
        public string Name { get; set; }
        public List<ColorVariant> Variants { get; set; }
    }

    public class ColorVariant
    {
        public int Variant { get; set; }
        public Color Color { get; set; }
        public string ColorCode => this.Color.ToString();



        public ColorVariant(int variant, Color color)
        {
            Variant = variant;
            Color = color;
        }

        /// <summary>
        /// If the text is not an integer, Variant keeps its default of 0: "500" gives 500, while
        /// "A100" gives 0.
        /// </summary>
        public ColorVariant(string variantText, Color color)
        {
            this.Color = color;
            if (int.TryParse(variantText, out int v))
            {
                this.Variant = v;
            }
        }
    }
}
