/*
 * Reports whether an operating mode counts as enabled, meaning Standard or LowPower, either as a
 * bool or, in the derived class, as Visible or Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using static TelneVia.Usb.Hid.ENS160;

namespace TelneVia.Ens160Dashboard.Converters
{
    public class OpModeToIsEnsEnabledVisibilityConverter : OpModeToIsEnsEnabledConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // The base call already applies inversion, so an inverted instance shows the element
            // for every mode other than Standard and LowPower.
            return ((bool)base.Convert(value, targetType, parameter, culture) ? Visibility.Visible : Visibility.Collapsed);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class OpModeToIsEnsEnabledConverter : IValueConverter
    {
        public bool Invert { get; set; }


        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inversion applies when the Invert property is set or when the parameter is exactly
            // "invert"; that comparison is case-sensitive.
            var invert = Invert || (parameter != null && parameter.ToString() == "invert");

            // Values that are not an OperatingMode count as not enabled, so they give false, or
            // true when inverted.
            var result = false;
            if (value is OperatingMode)
            {
                var o = (OperatingMode)value;
                result = o == OperatingMode.Standard || o == OperatingMode.LowPower;
            }

            return (invert ? !result : result);
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
