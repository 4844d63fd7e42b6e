/*
 * Multi-binding converter whose boolean result depends only on Invert: the bound values, target
 * type, parameter and culture are not read, so it returns true, or false when Invert is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelneVia.Apc1Dashboard.Converters
{
    public class OpModeToIsEnabledConverter : IMultiValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(
            object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool isEnabled = true;
            return Invert ? !isEnabled : isEnabled;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}   // namespace TelneVia.Apc1Dashboard.Converters
