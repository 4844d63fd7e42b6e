/*
 * WPF user control with no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Ens21xDashboard.Views.Contexts
{
    /// <summary>
    /// Interaktionslogik für SystemContext.xaml
    /// </summary>
    public partial class SystemContext : UserControl
    {
        public SystemContext()
        {
            // Creates and connects the elements declared in the markup.
            InitializeComponent();
        }
    }
}
