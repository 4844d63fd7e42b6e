using System.Collections.Generic;

namespace TelneVia.Ens220Dashboard.Models
{
    /// <summary>
    /// Represents a named collection of predefined colors.
    /// </summary>
    public class ColorPalette
    {
        public string Name { get; set; }
        public List<ColorVariant> Variants { get; set; }
    }
}
