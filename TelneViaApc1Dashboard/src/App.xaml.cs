/*
 * Starts the WPF application and configures it before the first window appears.
 * OnApplicationStartup loads the settings file and, if configured, allows only one running
 * instance through a named mutex. It then builds a storage and log folder under the user's
 * documents folder, starts logging and fixes the thread culture. Next it builds the DI container
 * and resolves the main window. It stops unless the EULA was accepted before; otherwise it sizes,
 * places and shows the window. IsEulaAccepted reads localStoragePath, which startup assigns
 * earlier, and needs MainWindow to be set already.
 */
using TelviTia.Common.Utilities;
using TelviTia.Shepherd;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelviTia.Shepherd.Stats;
using DryIoc;
using TelneVia.Apc1Dashboard.Localization;
using TelneVia.Apc1Dashboard.ViewModels;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using TelneVia.Apc1Dashboard.Views.Windows;
using TelneVia.Common.Localization;
using TelneVia.Common.Services;
using TelneVia.Common.Services.Interfaces;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using ColorPaletteWindow = TelneVia.Apc1Dashboard.Views.Windows.ColorPaletteWindow;

namespace TelneVia.Apc1Dashboard
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Resource Positions")]
	public partial class App : Application
	{
		/// <summary>
		/// The mutex stays in a field so the app holds a reference to it for its whole life; a
		/// local could be collected and finalized, which would free the name for a second instance.
		/// </summary>
		public Mutex singleInstanceMutex;

		private Container container;
		/// <summary>
		/// This is a folder under the documents folder, named after the assembly title. Startup
		/// sets it and IsEulaAccepted later reads it to find the marker file.
		/// </summary>
		private string localStoragePath;

		public string ProjectFileName
		{
			get
			{
				// Strips ".exe" from the executable's file name, so "Dashboard.exe" becomes
				// "Dashboard". The replace is case-sensitive, so an ".EXE" suffix stays. The
				// result names both the mutex and the log file.
				return Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Replace(".exe", "");
			}
		}

		private bool IsSingleInstance()
		{
			bool createdNew;
			// The mutex is requested as initially owned. createdNew is false when another process
			// in the same session has already created a mutex of this name, because the name has
			// no "Global\" prefix.
			singleInstanceMutex = new Mutex(true, ProjectFileName, out createdNew);
			if (!createdNew)
			{
				// seems like app is running already
				Log.Warning($"{ProjectFileName}.exe is already running, closing this new instance...");

				// Writing to the Windows event log can fail, for example without the rights to use
				// the source. The error is only logged, so the duplicate instance still shuts
				// down.
				try
				{
					using (var evtLog = new EventLog("Application"))
					{
						evtLog.Source = "Application";
						evtLog.WriteEntry($"=== Tried to open {ProjectFileName}.exe, but it is already running, the second instance was closed. ===", EventLogEntryType.Warning, 101);
					}
				}
				catch (Exception e)
				{
					Log.Exception(e);
				}

				// Shutdown is requested and false is returned, so OnApplicationStartup returns
				// before any log setup or window creation.
				Shutdown();
			}

			return createdNew;
		}

		/// <summary>
		/// Registrations without a reuse argument are transient in DryIoc, so each Resolve of a
		/// window or view model builds a new object. The services marked Reuse.Singleton are shared
		/// by all of them.
		/// </summary>
		private Container RegisterTypes()
		{
			var container = new Container();

			// register ViewModels
			container.Register<IEulaWindowViewModel, EulaWindowViewModel>();
			container.Register<IMainWindowViewModel, MainWindowViewModel>();
			container.Register<IColorPaletteWindowViewModel, ColorPaletteWindowViewModel>();
			container.Register<IAboutWindowViewModel, AboutWindowViewModel>();
			container.Register<IUpdateFirmwareWindowViewModel, UpdateFirmwareWindowViewModel>();

			// register Windows
			container.Register<EulaWindow>();
			container.Register<MainWindow>();
			container.Register<ColorPaletteWindow>();
			container.Register<AboutWindow>();
			container.Register<UpdateFirmwareWindow>();

			// register Services
			container.Register<IAssemblyInfoService, AssemblyInfoService>(Reuse.Singleton);
			container.Register<Services.Interfaces.IHelpService, Services.HelpService>(Reuse.Singleton);
			container.Register<Services.Interfaces.IDeviceService, Services.DeviceService>(Reuse.Singleton);
			container.Register<IWindowService, WindowService>(Reuse.Singleton);
			container.Register<INotificationService, NotificationService>(Reuse.Singleton);
			container.Register<IDialogService, DialogService>(Reuse.Singleton);
			container.Register<IFileSystemService, FileSystemService>(Reuse.Singleton);
			container.Register<Services.Interfaces.IDataCacheService, Services.DataCacheService>(Reuse.Singleton);

			return container;
		}

		private void OnApplicationStartup(object sender, StartupEventArgs e)
		{
			// The settings file is added first because Settings.SingleInstance is read on the next
			// line.
			SettingsManager.AddSettingsFile("settings.txt");

			// check if only one instance is allowed
			if (Settings.SingleInstance && !IsSingleInstance())
			{
				return;
			}

			var logFilePath = "";
			// Any failure while building the folders falls back to a relative "log" path, which
			// resolves against the current working directory.
			try
			{
				// save log file to user directory to ensure proper permissions
				var appName = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
				// SpecialFolder.Personal is the user's documents folder, which the user can
				// normally write to without elevated rights.
				var dataDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				localStoragePath = Path.Combine(dataDir, appName);

				// create application storage folder
				var testDll = Path.Combine(localStoragePath, Settings.DefaultStoreDataFolder);
				if (!Directory.Exists(testDll))
				{
					Directory.CreateDirectory(testDll);
				}

				// create log file path in assembly directory
				var logDir = Path.Combine(localStoragePath, "logs");
				if (!Directory.Exists(logDir))
				{
					Directory.CreateDirectory(logDir);
				}
				// If the folder still does not exist, logFilePath stays an empty string, and that
				// empty string is what the logger receives.
				if (Directory.Exists(logDir))
				{
					logFilePath = Path.Combine(logDir, ProjectFileName);
				}
			}
			catch (Exception)
			{
				logFilePath = "log";
			}

			ShepherdLib.Init(false, true, true, logFilePath);

			Log.Info("START");
			Stats.Event("AppStarted");

			#region localization

			CultureInfo customCulture;
			// The "default" setting keeps the system culture. It is cloned because the current
			// culture can be read-only, and its number format is changed next.
			if (Settings.Language == "default")
			{
				customCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
			}
			else
			{
				// Any other value must be a valid culture name; an unknown name makes this
				// constructor throw CultureNotFoundException.
				customCulture = new CultureInfo(Settings.Language);
			}

			// Whatever the language, numbers use '.' for decimals and ',' for grouping, so the
			// buffer format "#,##0.0" shows 1234.56 as "1,234.6".
			customCulture.NumberFormat.NumberDecimalSeparator = ".";
			customCulture.NumberFormat.NumberGroupSeparator = ",";

			//set culture for the application
			Thread.CurrentThread.CurrentCulture = customCulture;
			Thread.CurrentThread.CurrentUICulture = customCulture;
			// The default thread cultures give threads created later the same settings, not only
			// the UI thread.
			CultureInfo.DefaultThreadCurrentCulture = customCulture;
			CultureInfo.DefaultThreadCurrentUICulture = customCulture;

			// make sure UserControls are language aware
			FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(
				XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

			LocalizationProvider.RegisterLocalizationResource(Strings.ResourceManager);

			#endregion localization

			container = RegisterTypes();

			// we need the main window for its dimensions when showing the EULA,
			// so we first prepare all the windows and then show them

			var mainWindow = container.Resolve<MainWindow>();
			// MainWindow is assigned before the EULA check because IsEulaAccepted shows and hides
			// it.
			MainWindow = mainWindow;

			#region eula

			// Without acceptance the app shuts down and the main window is never shown.
			if (!IsEulaAccepted())
			{
				Shutdown();
				return;
			}

			#endregion eula

			mainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
			// The window is placed at 40,40 with the configured size; the monitor and maximize
			// settings below can override both.
			MainWindow.Left = MainWindow.Top = 40;
			MainWindow.Width = Settings.ScreenAppWidth;
			MainWindow.Height = Settings.ScreenAppHeight;
			Log.Info("setting window size to " + Settings.ScreenAppWidth + "x" + Settings.ScreenAppHeight);

			// set to a different monitor
			if (Settings.ScreenMonitor > 0)
			{
				Log.Info("screen monitor setting > 0 found: " + Settings.ScreenMonitor);
				Log.Info("number of connected monitors: " + System.Windows.Forms.Screen.AllScreens.Length);
				// ScreenMonitor is a zero-based index into the connected screens. With two
				// monitors, a value of 1 moves the window to the second screen's working area,
				// while 2 or more falls to the else branch and places it at 0,0.
				if (System.Windows.Forms.Screen.AllScreens.Length > 1 &&
					Settings.ScreenMonitor < System.Windows.Forms.Screen.AllScreens.Length)
				{
					mainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
					mainWindow.Left = System.Windows.Forms.Screen.AllScreens[Settings.ScreenMonitor].WorkingArea.Location.X;
					mainWindow.Top = System.Windows.Forms.Screen.AllScreens[Settings.ScreenMonitor].WorkingArea.Location.Y;
					Log.Info("moved form display to monitor number " + Settings.ScreenMonitor);
				}
				else
				{
					mainWindow.Left = 0;
					mainWindow.Top = 0;
					Log.Error("could not change default monitor, because either only one is connected or number in settings is bigger or equal to monitor count.");
				}
			}

			if (Settings.ScreenMaximized)
			{
				// The state passes through Normal before Maximized, so a window that the EULA step
				// left minimized is restored before it is maximized.
				mainWindow.WindowState = WindowState.Normal;
				mainWindow.WindowState = WindowState.Maximized;
				Log.Info("maximizing window due to settings");
			}
			else
			{
				mainWindow.Width = Settings.ScreenAppWidth;
				mainWindow.Height = Settings.ScreenAppHeight;
				Log.Info("setting window size to " + Settings.ScreenAppWidth + "x" + Settings.ScreenAppHeight);
			}

			MainWindow.Show();

			// After Show, a window that is not maximized is set back to Normal, which undoes the
			// Minimized state IsEulaAccepted may have left.
			if (!Settings.ScreenMaximized)
				MainWindow.WindowState = WindowState.Normal;

			// If the shown window came out smaller than configured, both sides shrink to 90
			// percent, so 1000x700 becomes 900x630.
			if (MainWindow.Height < Settings.ScreenAppHeight || MainWindow.Width < Settings.ScreenAppWidth)
			{
				MainWindow.Height = MainWindow.Height * 0.9;
				MainWindow.Width = MainWindow.Width * 0.9;
			}
		}

		private void OnApplicationExit(object sender, ExitEventArgs args)
		{
			Log.Info("EXIT: Code: " + args.ApplicationExitCode);
			Stats.Event("AppClosed");
		}

		/// <summary>
		/// Acceptance is remembered by a marker file in the storage folder or in the temp folder.
		/// Only the file's existence is checked, never the timestamp it contains.
		/// </summary>
		private bool IsEulaAccepted()
		{
			var logFilePath = Path.Combine(localStoragePath, "TelneVia.dat");

			var alternateTestDataFile = Path.Combine(Path.GetTempPath(), "TelneVia.dat");
			if (File.Exists(logFilePath) || File.Exists(alternateTestDataFile))
			{
				return true;
			}

			// remove EULA windows from taskbar, because sometimes it get stuck
			MainWindow.WindowState = WindowState.Minimized;
			MainWindow.Show();
			MainWindow.Hide();

			// ShowDialog returns a nullable bool, and only an explicit true counts as acceptance;
			// false or null leaves the EULA unaccepted.
			var result = container.Resolve<EulaWindow>().ShowDialog();
			if (result==true)
			{
				var now = Utils.getUnixTimestamp().ToString();
				// try create at first to application home folder, and if it failes, try to use temp

				try
				{
					File.WriteAllText(logFilePath, now);
				}
				catch (Exception e)
				{
					Log.Exception(e);
					File.WriteAllText(alternateTestDataFile, now);
				}

				return true;
			}

			return false;
		}
	}
}
