/*
 * Code-behind that only loads the system context XAML through InitializeComponent; it adds no
 * logic of its own.
 */
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using System.Windows.Controls;

namespace TelneVia.Ens220Dashboard.Views.Contexts
{
    /// <summary>
    /// Logic for SystemContext.xaml
    /// </summary>
    public partial class SystemContext : UserControl
    {
        public SystemContext()
        {
            this.InitializeComponent();
        }
    }
}
