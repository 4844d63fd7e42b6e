/*
 * Named palette with a settable list of color variants; both properties stay null until assigned.
 */
using System.Collections.Generic;

namespace TelneVia.Apc1Dashboard.Models
{
    public class ColorPalette
    {
        #region Properties

        public string Name { get; set; }
        public List<ColorVariant> Variants { get; set; }
        #endregion Properties

    }
}
