/*
 * Pairs a variant number with a colour. ColorCode is the colour's string form in "#AARRGGBB"
 * notation.
 */
using System.Windows.Media;

namespace TelneVia.Apc1Dashboard.Models
{
    public class ColorVariant
    {
        #region Properties

        public int Variant { get; set; }
        public Color Color { get; set; }
        public string ColorCode => Color.ToString();
        #endregion Properties

        public ColorVariant(int variant, Color color)
        {
            Variant = variant;
            Color = color;
        }

        public ColorVariant(string variantText, Color color)
        {
            Color = color;
            // Text that is not an integer, such as "abc", leaves Variant at its default of 0.
            if (int.TryParse(variantText, out var variant))
            {
                Variant = variant;
            }
        }
    }
}
