/*
 * Code-behind for a WPF user control; all content comes from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Ens21xDashboard.Views.Contexts
{
    /// <summary>
    /// Interaktionslogik für OperatingModeContext.xaml
    /// </summary>
    public partial class OperatingModeContext : UserControl
    {
        public OperatingModeContext()
        {
            // Named elements from the XAML stay null until this runs.
            InitializeComponent();
        }
    }
}
