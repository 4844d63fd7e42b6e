/*
 * Drives application startup and exit. On startup it reads settings.txt, can enforce a single
 * running instance through a named mutex, creates per-user data and log folders under the Personal
 * folder, starts logging, and fixes number separators on the chosen culture. It then builds the
 * DryIoc container and resolves the main window. It stops unless the license has been accepted,
 * which is remembered by a marker file. Only after that check is the main window sized, placed on
 * a configured monitor and shown. localStoragePath is assigned during startup and read later by
 * IsEulaAccepted, so that order has to be kept.
 */
using TelneVia.Common.Localization;
using TelneVia.Ens220Dashboard.Views.Windows;
using DryIoc;
using TelneVia.Common.Services;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens220Dashboard.Localization;
using TelviTia.Common.Utilities;
using TelneVia.Ens220Dashboard.Services;
using TelneVia.Ens220Dashboard.Services.Interfaces;
using TelneVia.Ens220Dashboard.ViewModels;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using TelviTia.Shepherd;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelviTia.Shepherd.Stats;

namespace TelneVia.Ens220Dashboard
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Kept in a field so the mutex handle stays referenced for as long as the application
        /// runs.
        /// </summary>
        public Mutex singleInstanceMutex;
        Container container;
        /// <summary>
        /// Assigned in OnApplicationStartup and needed by IsEulaAccepted, so it must be set before
        /// that call.
        /// </summary>
        private string localStoragePath; // this is where dat file is stored to prevent deletion of dat file and EULA being shown again

        /// <summary>
        /// Takes the running executable's file name and removes each ".exe" substring, so
        /// "Dash.exe" gives "Dash". Replace is case-sensitive, so "DASH.EXE" stays unchanged.
        /// </summary>
        public string ProjectFileName { 
            get
            {
                // project file name is exe name without ".exe"
                return Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Replace(".exe", "");
            }
        }


        bool IsSingleInstance()
        {
            // The mutex name is the executable name. initiallyOwned only takes effect when the
            // mutex is newly created, and a false isCreatedNew means another process already
            // created it.
            singleInstanceMutex = new Mutex(true, ProjectFileName, out bool isCreatedNew);
            if (!isCreatedNew)
            {
                Log.Warning($"{ProjectFileName}.exe is already running, closing this new instance...");
                try
                {
                    using (EventLog appLog = new EventLog("Application"))
                    {
                        appLog.Source = "Application";
                        // Writing to the Windows event log can fail, for example when access is
                        // refused. The catch logs that failure and shutdown still goes ahead.
                        appLog.WriteEntry("=== Tried to open " + ProjectFileName + ".exe, but it is already running, the second instance was closed. ===", EventLogEntryType.Warning, 101);
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                } 
                // Shutdown is requested here, and the false return value tells
                // OnApplicationStartup to stop.
                Shutdown();
            }

            return isCreatedNew;

        }

        /// <summary>
        /// Register views and view models.
        /// </summary>
        private Container RegisterTypes()
        {
            // Views and view models use DryIoc's default transient reuse, so each Resolve builds a
            // new instance. The services are singletons shared by every resolved object.
            var container = new Container();

            container.Register<EulaWindow>();
            container.Register<MainWindow>();
            container.Register<ColorPaletteWindow>();
            container.Register<AboutWindow>();

            container.Register<IEulaWindowViewModel, EulaWindowViewModel>();
            container.Register<IMainWindowViewModel, MainWindowViewModel>();
            container.Register<IColorPaletteWindowViewModel, ColorPaletteWindowViewModel>();
            container.Register<IAboutWindowViewModel, AboutWindowViewModel>();

            container.Register<IAssemblyInfoService, AssemblyInfoService>(Reuse.Singleton);
            container.Register<IHelpService, HelpService>(Reuse.Singleton);
            container.Register<IDeviceService, DeviceService>(Reuse.Singleton);
            container.Register<IWindowService, WindowService>(Reuse.Singleton);
            container.Register<INotificationService, NotificationService>(Reuse.Singleton);
            container.Register<IDialogService, DialogService>(Reuse.Singleton);
            container.Register<IFileSystemService, FileSystemService>(Reuse.Singleton);
            container.Register<IDataCacheService, DataCacheService>(Reuse.Singleton);

            return container;
        }

        private void OnApplicationStartup(object sender, StartupEventArgs e)
        {
            // Registered before Settings is read, starting with SingleInstance below.
            SettingsManager.AddSettingsFile("settings.txt");
            if (Settings.SingleInstance && !IsSingleInstance())
            {
                return;
            }
            string logFilePath = "";
            try
            {
                // The entry assembly's title names the folder under Personal. For example, "Dash"
                // gives <Personal>\Dash\logs\<ProjectFileName>. A missing title attribute throws
                // NullReferenceException, which is caught below.
                string projectName = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
                localStoragePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), projectName);
                string defaultStoreDataFolder = Path.Combine(localStoragePath, Settings.DefaultStoreDataFolder);
                if (!Directory.Exists(defaultStoreDataFolder))
                {
                    Directory.CreateDirectory(defaultStoreDataFolder);
                }

                string logDirectoryPath = Path.Combine(localStoragePath, "logs");
                if (!Directory.Exists(logDirectoryPath))
                {
                    Directory.CreateDirectory(logDirectoryPath);
                }
                // If the directory still does not exist, logFilePath stays empty.
                if (Directory.Exists(logDirectoryPath))
                {
                    logFilePath = Path.Combine(logDirectoryPath, ProjectFileName);
                }
            }
            catch (Exception)
            {
                // Any failure above falls back to the relative log path "log".
                logFilePath = "log";
            }

            // productive version:
            bool storeToFile = true;
            bool catchGlobalExceptions = true;
            ShepherdLib.Init(false, storeToFile, catchGlobalExceptions, logFilePath);

            Log.Info("START");
            Stats.Event("AppStarted");

            CultureInfo culture;
            // The clone gives a writable copy of the current culture, and new CultureInfo returns
            // a writable one too. Both matter because NumberFormat is changed next.
            if (Settings.Language == "default")
                culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            else
                culture = new CultureInfo(Settings.Language);            

            // replace "," with "."
            culture.NumberFormat.NumberDecimalSeparator = ".";
            // Numbers format the same for every language: 1234.5 with "N1" gives "1,234.5", where
            // German defaults would give "1.234,5".
            culture.NumberFormat.NumberGroupSeparator = ",";


            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // The defaults also give threads created later the same culture.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            // This allows WPF bindings like {Binding Date, StringFormat='dd/MM/yyyy'} to work in the specified culture.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));


            // Makes the application's string resources available for localization lookups.
            LocalizationProvider.RegisterLocalizationResource(Strings.ResourceManager);

            // Register all types of views and viewmodels
            container = RegisterTypes();

            // Assigned to Application.MainWindow before the license check, because IsEulaAccepted
            // shows and hides MainWindow.
            var mainWindow = container.Resolve<MainWindow>();
            MainWindow = mainWindow;

            // If the license is declined, the application shuts down before the main window is
            // ever shown.
            if (!IsEulaAccepted())
            {
                Shutdown();
                return;
            }

            // resizing the WPF GUI
            MainWindow.WindowStartupLocation = WindowStartupLocation.Manual;

            // defining size and location - Settings.screen.. see settings.txt top for values
            MainWindow.Left = MainWindow.Top = 40;
            MainWindow.Width = Settings.ScreenAppWidth;
            MainWindow.Height = Settings.ScreenAppHeight;
            Log.Info("setting window size to " + Settings.ScreenAppWidth.ToString() + "x" + Settings.ScreenAppHeight.ToString());

            // moving to specific monitor if selected (and availlable)
            if (Settings.ScreenMonitor > 0)
            {
                Log.Info("screen monitor setting > 0 found: " + Settings.ScreenMonitor);
                Log.Info("number of connected monitors: " + System.Windows.Forms.Screen.AllScreens.Length.ToString());
                // ScreenMonitor is a zero-based index into AllScreens. With two monitors, 1 moves
                // the window to the second monitor's working area. A value of 2 falls to the else
                // branch and places the window at 0,0.
                if (System.Windows.Forms.Screen.AllScreens.Length > 1 && Settings.ScreenMonitor < System.Windows.Forms.Screen.AllScreens.Length)
                {
                    mainWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    mainWindow.Left = System.Windows.Forms.Screen.AllScreens[Settings.ScreenMonitor].WorkingArea.Location.X;
                    mainWindow.Top = System.Windows.Forms.Screen.AllScreens[Settings.ScreenMonitor].WorkingArea.Location.Y;
                    Log.Info("moved form display to monitor number " + Settings.ScreenMonitor.ToString());
                }
                else
                {
                    mainWindow.Left = 0;
                    mainWindow.Top = 0;
                    Log.Error("could not change default monitor, because either only one is connected or number in settings is bigger or equal to monitor count.");
                }
            }
            // maximizing window if defined in settings
            if (Settings.ScreenMaximized)
            {
                mainWindow.WindowState = WindowState.Normal;
                mainWindow.WindowState = WindowState.Maximized;
                Log.Info("maximizing window due to settings");
            }
            else
            {
                mainWindow.Width = Settings.ScreenAppWidth;
                mainWindow.Height = Settings.ScreenAppHeight;
                Log.Info("setting window size to " + Settings.ScreenAppWidth.ToString() + "x" + Settings.ScreenAppHeight.ToString());
            }

            MainWindow.Show();

            // When the license dialog ran, the window was left minimized. In the non-maximized
            // case this line brings it back to Normal.
            if (!Settings.ScreenMaximized)
                MainWindow.WindowState = WindowState.Normal;
            // If the shown size came out smaller than configured in either direction, both sides
            // shrink by ten percent. For example, a configured 1920x1080 that shows as 1920x1040
            // becomes 1728x936.
            if (MainWindow.Height < Settings.ScreenAppHeight || MainWindow.Width < Settings.ScreenAppWidth)
            {
                MainWindow.Height = MainWindow.Height * 0.9;
                MainWindow.Width = MainWindow.Width * 0.9;
            }
        }

        /// <summary>
        /// Records the exit code in the log and an "AppClosed" statistics event.
        /// </summary>
        private void OnApplicationExit(object sender, ExitEventArgs args)
        {
            Log.Info($"EXIT: Code: {args.ApplicationExitCode}");
            Stats.Event("AppClosed");
        }

        /// <summary>
        /// Checks if a settings file with eula acceptance time exists.
        /// If file exits return true.
        /// Otherwise the eula window is shown and return the value
        /// which was set in the eula viewmodel.
        /// </summary>
        /// <returns></returns>
        private bool IsEulaAccepted()
        {
            // if the dat file is present either in the local storage folder or in the temp folder then dont show eula.
            var eulaSettingsFilePathInLocalStorage = Path.Combine(localStoragePath, "TelneVia.dat");
            // A marker in either the per-user folder or the temp folder counts as accepted, so
            // deleting only one of the two still skips the dialog.
            var eulaSettingsFilePathInTempStorage = Path.Combine(Path.GetTempPath(), "TelneVia.dat");

            if (File.Exists(eulaSettingsFilePathInLocalStorage) || File.Exists(eulaSettingsFilePathInTempStorage)) // check for both locations
            {
                return true;
            }

            // The main window is shown and hidden right away, so it exists but is invisible while
            // the modal license dialog runs.
            MainWindow.WindowState = WindowState.Minimized;
            MainWindow.Show();
            MainWindow.Hide();
            var eulaWindow = container.Resolve<EulaWindow>();
            // ShowDialog returns true only when the window set DialogResult to true. Closing it
            // any other way returns false or null, and the method then returns false.
            var dialogResult = eulaWindow.ShowDialog();
            if (dialogResult == true)
            {
                string now = Utils.getUnixTimestamp().ToString();
                try
                {
                    File.WriteAllText(eulaSettingsFilePathInLocalStorage, now);

                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    // If writing to local storage fails, the Unix timestamp goes to the temp
                    // folder instead. A failure here leaves the method with an exception.
                    File.WriteAllText(eulaSettingsFilePathInTempStorage, now);
                }
                return true;
            }
            return false;
        }
    }
}
