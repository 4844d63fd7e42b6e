/*
 * WPF user control code-behind that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Ens21xDashboard.Views.Contexts
{
    /// <summary>
    /// Interaktionslogik für LoggingSettingsContext.xaml
    /// </summary>
    public partial class LoggingSettingsContext : UserControl
    {
        public LoggingSettingsContext()
        {
            // Loads the markup; skipping it leaves the control empty.
            InitializeComponent();
        }
    }
}
