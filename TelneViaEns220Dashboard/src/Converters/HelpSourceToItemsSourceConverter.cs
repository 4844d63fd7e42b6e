using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using TelviTia.Media.Utilities;


namespace TelneVia.Ens220Dashboard.Converters
{
    public class HelpSourceToItemsSourceConverter
        : IValueConverter
    {
        /// <summary>
        /// Converts a help text with "[title]text" sections into a list of UI elements.
        /// Sections with a title starting with "img:" are shown as images.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string helpSource)
            {
                List<FrameworkElement> items = new List<FrameworkElement>();

                var sections = helpSource.Split(new[] { '[' }
                , StringSplitOptions.RemoveEmptyEntries);

                foreach (var s in sections)
                {
                    var segment = s.Split(new[] { ']' }
                    , StringSplitOptions.RemoveEmptyEntries);

                    if (segment.Length == 2 || (segment.Length == 1 && s.EndsWith("]"))) //"[" + key + "]" + value, the value may be empty
                    {
                        var key = segment[0].Trim();

                        if (key.StartsWith("img:"))
                        {
                            var file = key.Substring(4).Trim();

                            var image = new System.Windows.Controls.Image()
                            {
                                Margin = new Thickness(0, 10, 0, 10)
                                ,
                                Source = ImageUtils.getImageSourceFromResource($"/Assets/Images/{file}", true)
                                ,
                                HorizontalAlignment = HorizontalAlignment.Left
                                ,
                                UseLayoutRounding = false
                                ,
                                SnapsToDevicePixels = true
                                ,
                                Stretch = Stretch.None
                            };

                            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);

                            items.Add(image);
                        }
                        else
                        {
                            items.Add(new System.Windows.Controls.TextBlock()
                            {
                                FontSize = 16,
                                Margin = new Thickness(0, 20, 0, 10),
                                Text = segment[0].Trim()
                            });
                        }

                        items.Add(new System.Windows.Controls.TextBlock()
                        {
                            FontSize = 11,
                            Text = segment.Length == 2 ? segment[1].Trim() : ""
                        });
                    }
                    else
                    {
                        items.Add(new System.Windows.Controls.TextBlock()
                        {
                            FontSize = 11,
                            Text = s.Trim()
                        });
                    }
                }

                return items;
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
