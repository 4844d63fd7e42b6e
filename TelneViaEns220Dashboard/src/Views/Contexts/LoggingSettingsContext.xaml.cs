/*
 * Code-behind that only loads the logging settings XAML through InitializeComponent; it adds no
 * logic of its own.
 */
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using System.Windows.Controls;

namespace TelneVia.Ens220Dashboard.Views.Contexts
{
    /// <summary>
    /// Logic for LoggingSettingsContext.xaml
    /// </summary>
    public partial class LoggingSettingsContext : UserControl
    {
        public LoggingSettingsContext()
        {
            this.InitializeComponent();
        }
    }
}
