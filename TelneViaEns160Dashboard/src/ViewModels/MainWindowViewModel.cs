/*
 * Drives the main window. It holds the graph display settings, the active navigation page with its
 * help text, and the names of the data cache's series buffers. It also exposes commands for the
 * data logger's folder, the firmware window, a trims dump and a dashboard reset. The device
 * interface, the measuring flag and most services are inherited; the device-changed and
 * measurement-state overrides re-query each command whose enable rule reads them. The cache's
 * change event refreshes the buffer names. A reset returns the graph settings, the buffers and the
 * device defaults to their starting values and raises DashboardReset so that views can clear their
 * plots.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

using TelviTia.min.Data;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;

using TelneVia.Common.Commands;
using TelneVia.Common.Converters;
using TelneVia.Common.Services.Interfaces;

using TelneVia.Ens160Dashboard.Localization;
using TelneVia.Ens160Dashboard.Models;
using TelneVia.Ens160Dashboard.Services.Interfaces;
using TelneVia.Ens160Dashboard.Views.Windows;

using TelneVia.Usb.Hid;
using TelneVia.Usb.Utilities;
using TelneVia.Ens160Dashboard.ViewModels.Interfaces;


namespace TelneVia.Ens160Dashboard.ViewModels
{
    /// <summary>
    /// Main <c>ViewModel</c> for the main application window.
    /// </summary>
    public class MainWindowViewModel : DeviceInterfaceViewModelBase, IMainWindowViewModel
    {
        #region Events

        /// <summary>
        /// Raised at the end of every reset, including the silent one in the constructor; no
        /// handler can be attached yet at that point, so only later resets reach subscribers.
        /// </summary>
        public event EventHandler DashboardReset;

        #endregion

        #region Fields

        private NavigationContext activeContext;
        private bool enableGraphMouseTracking;
        private AbscissaType graphAbscissaType;
        /// <summary>
        /// Replaced as a whole list on each cache change, never edited in place, so that
        /// SetProperty sees a new reference and notifies bindings.
        /// </summary>
        private IList<string> dataCacheBufferNames;

        private TelneVia.Common.Commands.DelegateCommand<string> changeStoreDataFolderCommand;
        private TelneVia.Common.Commands.DelegateCommand setDefaultStoreDataFolderCommand;
        private TelneVia.Common.Commands.DelegateCommand openStoreDataFolderCommand;
        private TelneVia.Common.Commands.DelegateCommand openFirmwareWindowCommand;
        private TelneVia.Common.Commands.DelegateCommand<bool> resetDashboardCommand;
        private TelneVia.Common.Commands.DelegateCommand viewTrimsCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the main window title.
        /// </summary>
        public string Title => AppTitle + " v" + AppVersion;

        public NavigationContext ActiveContext
        {
            get => activeContext;
            set
            {
                // SetProperty returns false when the value is unchanged, so reselecting the same
                // page does not touch the help panel.
                if (SetProperty(ref activeContext, value))
                {
                    // The help text is swapped only while the panel is already open; a page change
                    // never opens a closed panel.
                    if (HelpInfo.ShowHelp)
                    {
                        string helpText = null;
                        switch (value)
                        {
                            case NavigationContext.Dashboard:
                                {
                                    helpText = Strings.HelpPanelDashboard;
                                }
                                break;

                            case NavigationContext.Graphs:
                                {
                                    helpText = Strings.HelpPanelGraphs;
                                }
                                break;

                            case NavigationContext.LoggingSettings:
                                {
                                    helpText = Strings.HelpPanelLogging;
                                }
                                break;

                            case NavigationContext.OperatingMode:
                                {
                                    helpText = Strings.HelpPanelOperatingModes;
                                }
                                break;

                            case NavigationContext.System:
                                {
                                    helpText = Strings.HelpPanelSystem;
                                }
                                break;
                        }

                        // A context with no case leaves helpText null, so the open panel is shown
                        // with no text.
                        ShowHelpCommand.Execute(helpText);
                    }

                }
            }
        }

        /// <summary>
        /// Starts true, the same value that a dashboard reset restores.
        /// </summary>
        private bool useLogScaleForResistanceGraphs = true;
        public bool UseLogScaleForResistanceGraphs
        {
            get => useLogScaleForResistanceGraphs;
            set => SetProperty(ref useLogScaleForResistanceGraphs, value);

        }

        public bool EnableGraphMouseTracking
        {
            get => enableGraphMouseTracking;
            set => SetProperty(ref enableGraphMouseTracking, value);
        }

        /// <summary>
        /// Starts true, matching the value that a reset applies.
        /// </summary>
        private bool enableGraphAutoFit = true;
        public bool EnableGraphAutoFit
        {
            get => enableGraphAutoFit;
            set => SetProperty(ref enableGraphAutoFit, value);
        }

        public AbscissaType GraphAbscissaType
        {
            get => graphAbscissaType;
            set => SetProperty(ref graphAbscissaType, value);
        }

        public IList<string> DataCacheBufferNames
        {
            get => dataCacheBufferNames;
            private set => SetProperty(ref dataCacheBufferNames, value);
        }

        /// <summary>
        /// Has no backing field; every read asks the data cache service, so OnDataBuffersChanged
        /// raises its change notification by hand.
        /// </summary>
        public IList<SeriesBuffer<double>> DataCacheBuffers
        {
            get => DataCacheService.GetDataCacheBuffers();
        }

        /// <summary>
        /// Gets a list of all <c>ENS160OperatingModes</c> accessible through this dashboard.
        /// </summary>
        public IEnumerable<object> OpModes
        {
            get
            {
                // The converter turns the enum into a sequence of items, and the cast yields null
                // if the result is not an IEnumerable of object.
                var source = new EnumToItemsSourceConverter().Convert(typeof(ENS160.OperatingMode), Type.GetType("IEnumerable"), null, CultureInfo.InvariantCulture) as IEnumerable<object>;
                // Only the first three operating modes, in the converter's order, are offered; a
                // null source gives null instead of throwing.
                return source?.Take(3);
            }
        }

        /// <summary>
        /// <c>DelegateCommand</c> that spawns a folder selection dialog.
        /// </summary>
        public DelegateCommand<string> ChangeStoreDataFolderCommand
        {
            // The enable rule ignores the path argument and needs only a connected device; the
            // path only seeds the dialog's start folder.
            get => changeStoreDataFolderCommand ??
                (changeStoreDataFolderCommand = new DelegateCommand<string>(
                    ExecuteChangeStoreDataFolderCommand,
                    (path) => DeviceInterface != null)
                );
        }

        /// <summary>
        /// <c>DelegateCommand</c> that sets the logger's folder to the path that's stored in the user settings.
        /// </summary>
        public DelegateCommand SetDefaultStoreDataFolderCommand
        {
            get => setDefaultStoreDataFolderCommand ??
                (setDefaultStoreDataFolderCommand = new DelegateCommand(
                    ExecuteSetDefaultStoreDataFolderCommand,
                    () => DeviceInterface != null)
                );
        }

        /// <summary>
        /// <c>DelegateCommand</c> that opens the folder of the current log file.
        /// </summary>
        public DelegateCommand OpenStoreDataFolderCommand
        {
            // Enabled only once the logger reports a non-blank current file, because the command
            // opens that file's folder.
            get => openStoreDataFolderCommand ??
                (openStoreDataFolderCommand = new DelegateCommand(
                    ExecuteOpenStoreDataFolderCommand,
                    () => DeviceInterface != null && DeviceInterface.Logger != null && !string.IsNullOrWhiteSpace(DeviceInterface.Logger.CurrentFilePath))
                );
        }

        /// <summary>
        /// Gets the command that opens the fimware window.
        /// </summary>
        public DelegateCommand OpenFirmwareWindowCommand
        {
            // Disabled while a measurement runs; OnMeasurementStateChanged re-queries it when that
            // state flips.
            get => openFirmwareWindowCommand ??
                (openFirmwareWindowCommand = new DelegateCommand(
                    ExecuteOpenFirmwareWindowCommand,
                    () => DeviceInterface != null && !IsMeasuring)
                );
        }

        public DelegateCommand<bool> ResetDashboardCommand
        {
            // Has no enable rule, so a reset is always available; the bool argument selects a
            // silent reset.
            get => resetDashboardCommand ??
                (resetDashboardCommand = new DelegateCommand<bool>(ExecuteResetDashboardCommand));
        }

        public DelegateCommand ViewTrimsCommand
        {
            // Uses the same device-present and not-measuring rule as the firmware command, and the
            // callback checks it again.
            get => viewTrimsCommand ??
                (viewTrimsCommand = new DelegateCommand(
                    ExecuteViewTrimsCommand,
                    () => DeviceInterface != null && !IsMeasuring)
                );
        }

        #endregion

        #region Interfaces, IOT, DI

        /// <summary>
        /// Gets the function that opens the fimware window.
        /// </summary>
        protected Func<UpdateFirmwareWindow> FirmwareWindow { get; private set; }

        /// <summary>
        /// Gets the <c>IDataCacheService</c> instance that is used by this <c>ViewModel</c>.
        /// </summary>
        protected IDataCacheService DataCacheService { get; private set; }

        /// <summary>
        /// Gets the <c>IWindowService</c> instance that is used by this <c>ViewModel</c>.
        /// </summary>
        protected IWindowService WindowService { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <c>MainWindowViewModel</c> class.
        /// </summary>
        public MainWindowViewModel(Func<UpdateFirmwareWindow> firmwareWindow, IAssemblyInfoService assemblyInfoService, IHelpService helpService, IDeviceService deviceService,
            IDataCacheService dataCacheService, INotificationService notificationService, IDialogService dialogService, IWindowService windowService)
            : base(assemblyInfoService, helpService, notificationService, dialogService, deviceService)
        {
            FirmwareWindow = firmwareWindow;
            WindowService = windowService;
            DataCacheService = dataCacheService;
            // The handler is attached before DeviceService.Initialize and the reset, so buffer
            // changes made during startup already update DataCacheBufferNames.
            DataCacheService.DataBuffersChanged += OnDataBuffersChanged;

            // Starts empty, so bindings never see null before the first cache change.
            DataCacheBufferNames = new List<string>();

            DeviceService.Initialize();
            // The silent reset applies the default graph settings and buffer state at startup
            // without a success notification.
            ExecuteResetDashboardCommand(true);
        }

        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            base.OnDeviceChanged(sender, e);

            // A new device brings a new logger, so the default store folder is applied to it
            // first; with no device or logger this does nothing.
            ExecuteSetDefaultStoreDataFolderCommand();
            // Each of these commands has an enable rule that reads DeviceInterface, so all of them
            // are re-queried after a device change.
            ChangeStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            SetDefaultStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            OpenStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            OpenFirmwareWindowCommand.RaiseCanExecuteChangedDispatched();
            ViewTrimsCommand.RaiseCanExecuteChangedDispatched();
        }

        protected override void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            // Of this class's commands, only these two read IsMeasuring in their enable rules.
            base.OnMeasurementStateChanged(sender, e);

            OpenFirmwareWindowCommand.RaiseCanExecuteChangedDispatched();
            ViewTrimsCommand.RaiseCanExecuteChangedDispatched();
        }

        protected void OnDataBuffersChanged(object sender, EventArgs e)
        {
            // Builds a new name list from the cache's current buffers; for example buffers named A
            // and B give the list [A, B].
            this.DataCacheBufferNames = this.DataCacheBuffers.Select(b => b.Name).ToList();
            OnPropertyChanged(nameof(DataCacheBuffers));
        }

        #region Command execute() callbacks

        /// <summary>
        /// The default value lets the constructor call this directly; the command passes its bool
        /// parameter, and true suppresses the notification.
        /// </summary>
        private void ExecuteResetDashboardCommand(bool silent = false)
        {
            // The logger folder goes back to the default from the settings, the same as
            // SetDefaultStoreDataFolderCommand does.
            ExecuteSetDefaultStoreDataFolderCommand();

            GraphAbscissaType = AbscissaType.DateTime;
            UseLogScaleForResistanceGraphs = true;
            EnableGraphMouseTracking = false;
            EnableGraphAutoFit = true;

            // Each buffer is disabled while it is cleared and enabled again afterwards. End = -1
            // is the empty marker that the graph code checks, and it also resets times and min/max
            // values.
            foreach (var b in this.DataCacheBuffers)
            {
                b.IsEnabled = false;
                b.End = -1;
                b.ResetTime();
                b.ResetMinMaxValues();
                b.IsEnabled = true;
            }

            // Device defaults are restored before DashboardReset is raised, so handlers see the
            // reset device state.
            DeviceService.RestoreDeviceDefaults();
            DashboardReset?.Invoke(this, EventArgs.Empty);

            if (!silent)
            {
                NotificationService.Success(Strings.ResetDashboardMessage, Strings.ResetDashboardMessageTitle);
            }
        }

        /// <summary>
        /// Spawns a folder selection dialog.
        /// </summary>
        private void ExecuteChangeStoreDataFolderCommand(string path)
        {
            // Does nothing without a device and a logger, matching the command's enable rule.
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                string folder = "";

                // A path seeds the dialog's start folder only if the file or its directory exists;
                // otherwise the dialog starts from an empty folder string.
                if (!string.IsNullOrWhiteSpace(path))
                {
                    var file = new FileInfo(path);
                    if (file.Exists || Directory.Exists(file.DirectoryName))
                    {
                        folder = new FileInfo(path).DirectoryName;
                    }
                }

                // The parameter is reused to hold the dialog result; a blank result, as from a
                // cancelled dialog, leaves the logger folder unchanged.
                path = DialogService.OpenFolder(Strings.DialogStoreDataChangeFolderTitle, folder);

                if (!string.IsNullOrWhiteSpace(path))
                {
                    DeviceInterface.Logger.FolderPath = path;
                    // The open-folder command depends on the logger's current file path, so it is
                    // re-queried after the folder moves.
                    OpenStoreDataFolderCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Sets the logger's folder to the path that's stored in the user settings.
        /// </summary>
        private void ExecuteSetDefaultStoreDataFolderCommand()
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                try
                {
                    // The settings folder is joined under the application's local storage path; if
                    // the setting is itself an absolute path, Path.Combine returns that path
                    // unchanged.
                    var folder = Path.Combine(this.LocalStoragePath, Settings.DefaultStoreDataFolder);
                    DeviceInterface.Logger.FolderPath = folder;
                }
                catch (Exception ex)
                {
                    // Any failure is only logged, and the logger keeps its previous folder.
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Opens the folder of the current log file.
        /// </summary>
        private void ExecuteOpenStoreDataFolderCommand()
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                try
                {
                    // The null check repeats what IsNullOrWhiteSpace already covers; either way
                    // only a non-blank path goes on.
                    var logFile = DeviceInterface.Logger.CurrentFilePath;
                    if (logFile != null && !string.IsNullOrWhiteSpace(logFile))
                    {
                        FileInfo file = new FileInfo(logFile);
                        // Passes the directory of the current log file, not the file itself, to
                        // Process.Start; any exception is logged.
                        Process.Start(file.DirectoryName);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Opens the firmware window.
        /// </summary>
        private void ExecuteOpenFirmwareWindowCommand()
        {
            // Invokes the injected factory and shows the window modally, so this call returns only
            // when that window closes.
            FirmwareWindow().ShowDialog();
        }

        private void ExecuteViewTrimsCommand()
        {
            // Repeats the enable rule, because Execute can be called even when CanExecute is
            // false.
            if (DeviceInterface != null && !IsMeasuring)
            {
                try
                {
                    // Reads the device's info block and serialises it to JSON; a failure here goes
                    // only to the log, through the outer catch.
                    var config = this.DeviceInterface.ReadInfoBlock().ToJson();
                    // The file name joins the bridge chip type and the device serial with an
                    // underscore and ends in .Trims, inside local storage; the same device
                    // overwrites its file on each run.
                    string path = Path.Combine(this.AssemblyInfoService.GetLocalStoragePath(), $"{BridgeInfo.ChipType}_{DeviceInterface.Serial}.Trims");
                    try
                    {
                        // A write or launch failure is shown to the user as well as logged, unlike
                        // a read failure.
                        File.WriteAllText(path, config);
                        if (File.Exists(path))
                        {
                            Process.Start("notepad.exe", path);
                        }
                    }
                    catch (Exception fex)
                    {
                        NotificationService.Exception(fex, "", "", "Error");
                        Log.Exception(fex);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        #endregion
    }
}
