/*
 * A bindable pair of a help visibility flag and a help text, each stored through
 * BindableBase.SetProperty.
 */
using TelviTia.min.Data;

namespace TelneVia.Ens220Dashboard.Models
{
    public class HelpInfo : BindableBase
    {
        private bool showHelp;
        private string text;

        public bool ShowHelp
        {
            get { return showHelp; }
            set { SetProperty(ref showHelp, value); }
        }

        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value); }
        }
    }
}
