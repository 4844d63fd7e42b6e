/*
 * Holds a named color palette as a list of color variants.
 */
using System.Collections.Generic;


namespace TelneVia.Ens21xDashboard.Models
{
    public class ColorPalette
    {
        public string Name { get; set; }
        public List<ColorVariant> Variants { get; set; }
    }
}
