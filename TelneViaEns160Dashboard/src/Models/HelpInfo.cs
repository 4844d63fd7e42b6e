/*
 * Holds a help text and whether it should be shown, with both values stored through the base
 * class's SetProperty.
 */
using TelviTia.min.Data;

namespace TelneVia.Ens160Dashboard.Models
{
	public class HelpInfo : BindableBase
	{
		private bool showHelp;
		private string text;

		public bool ShowHelp
		{
			get => showHelp;
			set => SetProperty(ref showHelp, value);
		}

		public string Text
		{
			get => text;
			set => SetProperty(ref text, value);
		}
	}
}
