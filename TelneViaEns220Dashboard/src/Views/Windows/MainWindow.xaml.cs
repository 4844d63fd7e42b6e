/*
 * Main application window that opens and closes tool windows from toggle buttons and asks for
 * confirmation before the app closes. Each button's Tag holds a window type, and toggleWindow
 * turns it into a call of the generic toggleWindowType. That method closes every open window of
 * the type through the window service, or builds one from the matching injected factory. When a
 * built window closes, its toggle button is unchecked and a device view model in its data context
 * is disposed. On closing, a suppressible prompt may cancel the close, and settings are saved in
 * every case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens220Dashboard.ViewModels;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using TelneVia.Ens220Dashboard.Views.Dialogs;
using InterfaceStrings = TelneVia.Ens220Dashboard.Localization.Strings;
using LocalSettings = TelneVia.Ens220Dashboard.Properties.Settings;

namespace TelneVia.Ens220Dashboard.Views.Windows
{
    /// <summary>
    /// Main window. Entry point for the application.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Factories for the tool windows, searched by their Func&lt;T&gt; type when toggling; a
        /// window type with no factory here is not opened at all.
        /// </summary>
        private readonly IList<Func<Window>> windows = new List<Func<Window>>();

        protected IWindowService WindowService { get; private set; }
        protected IAssemblyInfoService AssemblyInfoService { get; private set; }
        private IMainWindowViewModel ViewModel { get => (IMainWindowViewModel)DataContext; set => DataContext = value; }

        /// <summary>
        /// Initialize the view.
        /// </summary>
        public MainWindow(Func<ColorPaletteWindow> colorPaletteWindow, Func<AboutWindow> aboutWindow,
            IWindowService windowService, IAssemblyInfoService assemblyInfoService, IMainWindowViewModel viewModel)
        {
            InitializeComponent();
            windows.Add(colorPaletteWindow);
            windows.Add(aboutWindow);
            WindowService = windowService;
            AssemblyInfoService = assemblyInfoService;

            // Registered class-wide for every ComboBox in the application, not only those in this
            // window, so Space opens any drop-down; the registration is repeated each time a
            // MainWindow is built.
            EventManager.RegisterClassHandler(typeof(ComboBox), PreviewKeyUpEvent, new KeyEventHandler((s, e) =>
            {
                if (s is ComboBox cb && e.Key == Key.Space)
                    cb.IsDropDownOpen = true;
            }));
            ViewModel = viewModel;
        }

        /// <summary>
        /// Generically toggles a specific UI window view instance
        /// </summary>
        /// <typeparam name="T">UI window type</typeparam>
        /// <param name="sender">originating object sending the event</param>
        /// <param name="e">event arguments</param>
        public void toggleWindowType<T>(object sender, RoutedEventArgs e) where T : Window
        {
            if (WindowService.IsOpen<T>())
            {
                WindowService.CloseAll<T>();
            }
            else
            {
                // Func<T> is covariant, so Func<ColorPaletteWindow> matches when T is
                // ColorPaletteWindow or one of its base types; with T = AboutWindow it does not,
                // and the about factory is found instead.
                Func<Window> wf = windows.Where(w => w is Func<T>).FirstOrDefault();
                if (wf != null)
                {
                    // Each opening builds a fresh window from the factory; a closed window is not
                    // reused.
                    Window window = wf();
                    window.Show();
                    window.Closed += (s, ev) =>
                    {
                        // The sender is unchecked only if it is a ToggleButton, so other elements
                        // with a Type tag can open windows without this reset.
                        if (sender is ToggleButton tb)
                            tb.IsChecked = false;
#pragma warning disable S2325 // DataContext instance passed in cannot be made "static" because it does not implement DeviceInterfaceViewModelBase a static method is directly passed as a reference.
                        if (window.DataContext is DeviceInterfaceViewModelBase vm)
#pragma warning restore S2325
                            vm.Dispose();
                    };
                }
            }
        }

        /// <summary>
        /// Invoke the generic toggleWindowType method specific to the navigation button source
        /// that invokes it
        /// </summary>
        /// <param name="sender">Button object that computes the type</param>
        /// <param name="e">event arguments</param>
        private void toggleWindow(object sender, RoutedEventArgs e)
        {
            // Reflection is used because the window type is known only at run time from the Tag; a
            // sender without a Type tag does nothing.
            if (sender is FrameworkElement btn && btn.Tag is Type type)
                GetType().GetMethod(nameof(toggleWindowType)).MakeGenericMethod(type).Invoke(this, new object[] { sender, e });
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // When the prompt is turned off, the app closes without asking.
            if (!LocalSettings.Default.DisableAppClosePrompt) // check for user confirmation
            {
                bool? result = SuppressableConfirmDialog.Open(
                    string.Format(InterfaceStrings.DialogCloseAppPromptText, AssemblyInfoService.GetEntryAssemblyTitle()),
                    InterfaceStrings.DialogCloseAppPromptTitle,
                    System.Drawing.SystemIcons.Question
                );

                // A null result cancels the close; true or false both let it close, and a true
                // result turns the prompt off for later closes while false keeps it on.
                if (!result.HasValue)
                    e.Cancel = true; // no confirmation = cancel close
                else
                    LocalSettings.Default.DisableAppClosePrompt = result == true;
            }
            // Runs on every closing attempt, including a cancelled one, so a changed prompt
            // setting is kept.
            LocalSettings.Default.Save();
        }
    }
}
