/*
 * Turns raw setting strings into typed values: a SettingsConverter<T> carries the input string
 * and, after a Convert call, the typed output. Each Convert extension handles one target type,
 * chosen by T at compile time or, from SettingsManager, by dynamic dispatch on the runtime type.
 * Parse failures are logged and replaced by a fallback instead of thrown: a zero Thickness,
 * Color.Empty, 0 for uint, and -1 for int, double and float.
 */
namespace TelviTia.Shepherd.Config
{
    using TelviTia.Shepherd.Logging;
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows;

    public class SettingsConverter<T>
    {
        /// <summary>
        /// Raw text as read from a settings line; output keeps its default value until a Convert
        /// overload runs.
        /// </summary>
        public string input;
        public T output;

        public SettingsConverter(string _input)
        {
            this.input = _input;
        }
    }
    public static class SettingsConverterExtensions
    {
        /// <summary>
        /// Expects four comma-separated numbers in Left, Top, Right, Bottom order, parsed with
        /// invariant culture so '.' is the decimal mark, e.g. "1, 2.5, 0, 4" gives Left 1, Top 2.5,
        /// Right 0, Bottom 4; any other count or a bad number yields a zero Thickness.
        /// </summary>
        public static void Convert(this SettingsConverter<Thickness> convert)
        {
            try
            {
                string[] thick = convert.input.Split(',');
                if (thick.Length != 4)
                {
                    Log.Error("Invalid settings input for type " + convert.output.GetType().Name + ": " + convert.input);
                    convert.output = new Thickness();
                    return;
                }
                convert.output = new Thickness
                {
                    Left = Double.Parse(thick[0].Trim(), CultureInfo.InvariantCulture),
                    Top = Double.Parse(thick[1].Trim(), CultureInfo.InvariantCulture),
                    Right = Double.Parse(thick[2].Trim(), CultureInfo.InvariantCulture),
                    Bottom = Double.Parse(thick[3].Trim(), CultureInfo.InvariantCulture)
                };
            }
            catch (Exception ex)
            {
                convert.output = new Thickness();
                Log.Exception(ex);
                Log.Error("Invalid settings input for type " + convert.output.GetType().Name + ": " + convert.input);
            }
        }

        public static void Convert(this SettingsConverter<Color> convert)
        {
            try
            {
                string[] colour = convert.input.Split(',');
                if (colour.Length != 4)
                {
                    Log.Error("Invalid settings input for type " + convert.output.GetType().Name + ": " + convert.input);
                    convert.output = Color.Empty;
                    return;
                }
                // Input order is R,G,B,A but FromArgb takes alpha first, so index 3 moves to the
                // front: "255,0,0,128" gives a half-transparent red; a component outside 0 to 255
                // throws and falls back to Color.Empty.
                convert.output = Color.FromArgb(int.Parse(colour[3].Trim(), CultureInfo.InvariantCulture), int.Parse(colour[0].Trim(), CultureInfo.InvariantCulture), int.Parse(colour[1].Trim(), CultureInfo.InvariantCulture), int.Parse(colour[2].Trim(), CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                convert.output = Color.Empty;
                Log.Exception(ex);
                Log.Error("Invalid settings input for type " + convert.output.GetType().Name + ": " + convert.input);
            }
        }

        public static void Convert(this SettingsConverter<uint> convert)
        {
            try
            {
                // Negative or non-numeric text fails to parse here, leaving 0.
                convert.output = UInt32.Parse(convert.input, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                convert.output = 0;
                Log.Exception(ex);
            }
        }
        public static void Convert(this SettingsConverter<int> convert)
        {
            try
            {
                convert.output = int.Parse(convert.input, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Failures leave -1, which is also what the text "-1" parses to.
                convert.output = -1;
                Log.Exception(ex);
            }
        }
        public static void Convert(this SettingsConverter<double> convert)
        {
            try
            {
                convert.output = Double.Parse(convert.input, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                convert.output = -1;
                Log.Exception(ex);
            }
        }


        public static void Convert(this SettingsConverter<string> convert)
        {
            convert.output = convert.input;
        }
        /// <summary>
        /// Case-insensitive: only "1" and "true" give true; everything else, including "yes", gives
        /// false without logging.
        /// </summary>
        public static void Convert(this SettingsConverter<bool> convert)
        {
            string normalized = convert.input.ToLower();
            convert.output = normalized == "1" || normalized == "true";
        }

        public static void Convert(this SettingsConverter<float> convert)
        {
            try
            {
                convert.output = float.Parse(convert.input, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                convert.output = -1;
                Log.Exception(ex);
            }
        }

    }
}
