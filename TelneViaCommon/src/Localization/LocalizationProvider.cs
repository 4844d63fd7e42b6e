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
	}
}
