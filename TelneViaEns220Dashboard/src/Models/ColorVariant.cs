/*
 * Pairs a colour with an integer variant number and exposes the colour's text form.
 */
using System.Windows.Media;

namespace TelneVia.Ens220Dashboard.Models
{
    /// <summary>
    /// Enhances the <see cref="Color"/> struct regarding an associated variant (index number).
    /// </summary>
    public class ColorVariant
    {
        public int Variant { get; set; }
        public Color Color { get; set; }
        public string ColorCode
        {
            // Color.ToString gives "#AARRGGBB"; for example, Colors.Red gives "#FFFF0000".
            get { return this.Color.ToString(); }
        }

        public ColorVariant(int variant, Color color)
        {
            this.Variant = variant;
            this.Color = color;
        }
        public ColorVariant(string variantText, Color color)
        {
            this.Color = color;
            // Text that fails to parse leaves Variant at 0, so "A" gives 0 and "12" gives 12.
            if (int.TryParse(variantText, out int variant))
            {
                this.Variant = variant;
            }
        }
    }
}
