/*
 * Turns a UBA or WHO air quality index into a brush. By default it gives a background colour for
 * each level; with the "foreground" parameter it gives a text colour that stays readable on that
 * background.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using static TelneVia.Usb.Hid.ENS160;

namespace TelneVia.Ens160Dashboard.Converters
{
    public class AirQualityToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is compared case-insensitively, so "Foreground" also works; any other
            // parameter, or null, selects background colours.
            bool foreground = (parameter as string)?.ToLower() == "foreground";

            // These defaults stay in place for any other value type, or for a level outside 1 to
            // 5.
            var color = foreground ? Colors.Transparent : Color.FromRgb(157, 157,157);
			var colorGood = Color.FromRgb(39, 66, 56); // used for foreground only
            var colorWarning = Colors.White; // used for foreground only

			if (value is AirQualityIndex_UBA ||
                value is AirQualityIndex_WHO)
            {
                // Both index types are enums, so Convert.ToInt32 yields their numeric level. Text
                // is dark for levels 1 to 4 and white only for level 5.
                switch (System.Convert.ToInt32(value))
                {
                    case 1:
                        color = foreground ? colorGood : Color.FromRgb(135, 222, 255);
                        break;
                    case 2:
                        color = foreground ? colorGood : Color.FromRgb(144, 238, 144);
                        break;
                    case 3:
                        color = foreground ? colorGood : Color.FromRgb(254, 215, 0);
                        break;
                    case 4:
                        color = foreground ? colorGood : Color.FromRgb(255, 160, 0);
                        break;
                    case 5:
                        color = foreground ? colorWarning : Color.FromRgb(255, 79, 79);
                        break;
                }
            }
            
            return new SolidColorBrush(color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
