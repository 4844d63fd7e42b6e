using System;
using System.Globalization;
using System.Linq;

namespace TelneVia.Common.Converters
{
	/// <summary>
	/// Turns an enum type, or a value of it, into the list of its values, boxed.
	/// </summary>
	public class EnumToItemsSourceConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var type = value as Type ?? value?.GetType();
			return type != null && type.IsEnum ? Enum.GetValues(type).Cast<object>().ToList() : null;
		}
	}
}
