/*
 * Pairs a numeric variant with a color and exposes the color's text form for display.
 */
using System.Windows.Media;


namespace TelneVia.Ens21xDashboard.Models
{
    public class ColorVariant
    {
        public int Variant { get; set; }

        public Color Color { get; set; }

        public string ColorCode
        {
            get { return Color.ToString(); }
        }


        public ColorVariant(int variant, Color color)
        {
            Variant = variant;
            Color = color;
        }

        public ColorVariant(string variantText, Color color)
        {
            Color = color;
            // If the text is not an integer, Variant stays 0: "abc" gives 0, "12" gives 12.
            if (int.TryParse(variantText, out int variant))
            {
                Variant = variant;
            }
        }
    }
}
