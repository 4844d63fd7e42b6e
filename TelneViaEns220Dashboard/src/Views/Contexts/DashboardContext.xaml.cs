/*
 * Code-behind that only loads the dashboard's XAML through InitializeComponent; it adds no logic
 * of its own.
 */
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using System.Windows.Controls;

namespace TelneVia.Ens220Dashboard.Views.Contexts
{
    /// <summary>
    /// Logic for DashboardContext.xaml
    /// </summary>
    public partial class DashboardContext : UserControl
    {
        public DashboardContext()
        {
            this.InitializeComponent();
        }
    }
}
