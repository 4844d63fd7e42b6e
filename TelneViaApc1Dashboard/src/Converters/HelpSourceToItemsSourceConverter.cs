/*
 * Splits a help string into a list of TextBlocks for an items control. Each "[Title]" marker
 * becomes a 16-point heading followed by an 11-point body block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelneVia.Apc1Dashboard.Converters
{
    public class HelpSourceToItemsSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
            {
                var result = new List<TextBlock>();
                // Splitting on '[' gives the text before the first marker plus one chunk per
                // section. For "Intro[Setup]Plug in." the chunks are "Intro" and "Setup]Plug in.",
                // which produce a plain "Intro" block, a "Setup" heading and a "Plug in." body.
                var chunks = text.Split(new char[] { '[' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var chunk in chunks)
                {
                    var splits = chunk.Split(new char[] { ']' }, StringSplitOptions.RemoveEmptyEntries);
                    // A "[Title]" with nothing after it splits into one part but ends with ']', so
                    // it still becomes a heading with an empty body. A chunk with no ']', or one
                    // that splits into three or more parts, becomes a single plain block.
                    if (splits.Length == 2 || (splits.Length == 1 && chunk.EndsWith("]")))
                    {
                        result.Add(new TextBlock
                        {
                            FontSize = 16,
                            Margin = new Thickness(0.0, 20.0, 0.0, 10.0),
                            Text = splits[0].Trim()
                        });
                        result.Add(new TextBlock
                        {
                            FontSize = 11,
                            Text = splits.Length == 2 ? splits[1].Trim() : ""
                        });
                    }
                    else
                    {
                        result.Add(new TextBlock
                        {
                            FontSize = 11,
                            Text = chunk.Trim()
                        });
                    }
                }
                return result;
            }
            // Input that is not a string returns Binding.DoNothing, which leaves the target's
            // current value as it is.
            return Binding.DoNothing;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}   // namespace TelneVia.Apc1Dashboard.Converters
