/*
 * Multi-binding converter whose Convert result is true, or false when Invert is set, whatever the
 * bound values are. ConvertBack throws NotImplementedException, so any binding that uses it must
 * stay one-way.
 */
using static TelneVia.Usb.Hid.ENS160;
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelneVia.Ens160Dashboard.Converters
{
    public class OpModeToIsEnabledConverter : IMultiValueConverter
    {
        
        public bool Invert { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = true;

            return (Invert ? !result : result);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
