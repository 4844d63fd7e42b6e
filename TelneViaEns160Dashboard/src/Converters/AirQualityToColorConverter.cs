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
            bool forground = (parameter as string)?.ToLower() == "foreground";

            var colorInvalid = forground ? Colors.Transparent : Color.FromRgb(157, 157,157);
			var colorGood = Color.FromRgb(39, 66, 56); // used for foreground only
            var colorWarning = Colors.White; // used for foreground only

			if (value is AirQualityIndex_UBA ||
                value is AirQualityIndex_WHO)
            {
                switch (System.Convert.ToInt32(value))
                {
                    case 1:
                        colorInvalid = forground ? colorGood : Color.FromRgb(135, 222, 255);
                        break;
                    case 2:
                        colorInvalid = forground ? colorGood : Color.FromRgb(144, 238, 144);
                        break;
                    case 3:
                        colorInvalid = forground ? colorGood : Color.FromRgb(254, 215, 0);
                        break;
                    case 4:
                        colorInvalid = forground ? colorGood : Color.FromRgb(255, 160, 0);
                        break;
                    case 5:
                        colorInvalid = forground ? colorWarning : Color.FromRgb(255, 79, 79);
                        break;
                }
            }
            
            return new SolidColorBrush(colorInvalid);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
