/*
 * Code-behind that turns a user's change of an EnumComboBox setting into one execution of the main
 * window view model's ChangeSettingCommand, but only while a device interface is present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TelneVia.Ens220Dashboard.ViewModels;
using TelneVia.Ens220Dashboard.Views.Windows;
using TelneVia.Common.Controls;

namespace TelneVia.Ens220Dashboard.Views.Contexts
{
    /// <summary>
    /// Logic for ConfigurationContext.xaml
    /// </summary>
    public partial class ConfigurationContext : UserControl
    {
        public ConfigurationContext()
        {
            this.InitializeComponent();
        }

        private void ConfigSetting_SelectionChanged(object sender, EventArgs e)
        {
            var vm = ((MainWindow)Application.Current.MainWindow).DataContext as MainWindowViewModel;

            if (vm.DeviceInterface != null)
            {
                if (sender is EnumComboBox box)
                {
                    if (box.FindName("cbo") is ComboBox cbo)
                    {
                        // A change is forwarded only while the inner ComboBox is open or
                        // keyboard-focused, so value changes made at any other time do not execute
                        // the command.
                        if (cbo.IsDropDownOpen || cbo.IsKeyboardFocused)
                        {
                            vm.ChangeSettingCommand.Execute(null);
                        }
                    }
                }
            }
        }
    }
}
