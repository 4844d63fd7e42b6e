/*
 * Holds bindable help state: whether help is shown and the help text. Both are set through the
 * base class's SetProperty.
 */
using TelviTia.min.Data;

namespace TelneVia.Apc1Dashboard.Models
{
    public class HelpInfo : BindableBase
    {
        #region Properties

        private bool showHelp;
        public bool ShowHelp
        {
            get { return showHelp; }
            set { SetProperty(ref showHelp, value); }
        }
        
        private string text;
        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value); }
        }
        #endregion Properties

    }
}   // namespace TelneVia.Apc1Dashboard.Models
