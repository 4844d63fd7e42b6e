/*
 * Splits a help text with bracketed headings into a list of TextBlocks. Each heading becomes a
 * 16-point title followed by an 11-point body, and text outside brackets becomes a plain 11-point
 * paragraph.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelneVia.Ens160Dashboard.Converters
{

	public class HelpSourceToItemsSourceConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is string tokenizedString)
			{
				var items = new List<TextBlock>();

				var tokens = tokenizedString.Split(new char[] { '[' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var token in tokens)
				{
					var t = token.Split(new char[] { ']' }, StringSplitOptions.RemoveEmptyEntries);
					// Example: "Intro[Title]Body" gives the tokens "Intro" and "Title]Body", and
					// the second splits into a heading and its body. "Title]" yields one part that
					// ends in ']', so the heading gets an empty body. A token with two ']' has
					// three parts and falls through as plain text.
					if (t.Length == 2 || (t.Length == 1 && token.EndsWith("]")))
					{
						items.Add(new TextBlock()
						{
							Text = t[0].Trim(),
							FontSize = 16.0,
							Margin = new Thickness(0, 20, 0, 10)
						});
						items.Add(new TextBlock()
						{
							Text = t.Length == 2 ? t[1].Trim() : "",
							FontSize = 11.0
						});
					}
					else
					{
						items.Add(new TextBlock()
						{
							Text = token.Trim(),
							FontSize = 11.0
						});
					}
				}

				return items;
			}

			// Values that are not strings leave the target property unchanged.
			return Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
