using System;
using System.Collections.Generic;
using System.Resources;

namespace TelneVia.Common.Localization
{
	/// <summary>
	/// Holds the resource managers of the program's localized strings.
	/// </summary>
	public static class LocalizationProvider
	{
		private static readonly List<ResourceManager> resources = new List<ResourceManager>();

		public static void RegisterLocalizationResource(ResourceManager resourceManager)
		{
			if (!resources.Contains(resourceManager)) resources.Add(resourceManager);
		}

		/// <summary>
		/// The text of an enum value, keyed {Owner}.{Enum}.{Member}: the owner is the class that holds the
		/// enum, else the last segment of its namespace. The member's name when no manager has the key.
		/// </summary>
		public static string GetEnumText(Enum value)
		{
			var type = value.GetType();
			string owner = type.DeclaringType?.Name ?? type.Namespace?.Substring(type.Namespace.LastIndexOf('.') + 1);
			string key = $"{owner}.{type.Name}.{value}";
			foreach (var resource in resources)
			{
				string text = resource.GetString(key);
				if (text != null) return text;
			}
			return value.ToString();
		}
	}
}
