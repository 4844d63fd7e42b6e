/*
 * Turns an Apc1 air quality index into a brush for WPF bindings, with distinct colours for index
 * levels 1 to 5. With the converter parameter "foreground", in any letter case, it returns a text
 * colour instead of a background colour.
 */
using TelneVia.Devices.Apc1;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace TelneVia.Apc1Dashboard.Converters
{
    public class AirQualityToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isForegroundUsed = parameter is string param &&
                                    param.ToLower() == "foreground";

            // Any other input, such as a value that is not this enum or a level outside 1 to 5,
            // gives a grey background or a transparent foreground.
            var brushColor =
                isForegroundUsed ? Colors.Transparent : Color.FromRgb(157, 157, 157);

            var colorGood = Color.FromRgb(39, 66, 56);
            var colorWarning = Colors.White;

            if (value is Apc1.AirQualityIndex_UBA airQuality)
            {
                // The switch uses the enum's integer value. Levels 1 to 4 share the same dark
                // foreground, and only level 5 uses white text.
                switch (System.Convert.ToInt32(airQuality))
                {
                    case 1:
                        brushColor =
                            isForegroundUsed ? colorGood : Color.FromRgb(135, 222, 255);
                        break;
                    case 2:
                        brushColor =
                            isForegroundUsed ? colorGood : Color.FromRgb(144, 238, 144);
                        break;
                    case 3:
                        brushColor =
                            isForegroundUsed ? colorGood : Color.FromRgb(254, 215, 0);
                        break;
                    case 4:
                        brushColor =
                            isForegroundUsed ? colorGood : Color.FromRgb(255, 160, 0);
                        break;
                    case 5:
                        brushColor =
                            isForegroundUsed ? colorWarning : Color.FromRgb(255, 79, 79);
                        break;
                }
            }
            return new SolidColorBrush(brushColor);
        }

        /// <summary>
        /// The converter is one-way only, and converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}   // namespace TelneVia.Apc1Dashboard.Converters
