/*
 * Code-behind for the on-screen keyboard user control, adding no behavior of its own.
 */
using System.Windows.Controls;

namespace TelviTia.Controls
{
    /// <summary>
    /// Логика взаимодействия для OnScreenKeyboard.xaml
    /// </summary>
    public partial class OnScreenKeyboard : UserControl
    {
        public OnScreenKeyboard()
        {
            InitializeComponent();
        }
    }
}
