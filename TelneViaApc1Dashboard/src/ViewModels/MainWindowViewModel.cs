/*
 * Drives the main dashboard window on top of the shared device base class: it holds the graph
 * display settings, the names of the cached data buffers and the commands for the data folder, the
 * firmware window and a dashboard reset. The constructor subscribes to the data cache, initializes
 * the device service and then runs a silent dashboard reset. Each device change points the new
 * device's logger at the default data folder and re-queries the commands added here. Each data
 * cache change rebuilds the buffer name list.
 */
using TelviTia.min.Data;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelneVia.Apc1Dashboard.Localization;
using TelneVia.Apc1Dashboard.Models;
using TelneVia.Apc1Dashboard.Services.Interfaces;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using TelneVia.Apc1Dashboard.Views.Windows;
using TelneVia.Common;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace TelneVia.Apc1Dashboard.ViewModels
{
    public class MainWindowViewModel : DeviceInterfaceViewModelBase, IMainWindowViewModel
    {
        #region Properties

        public event EventHandler DashboardReset;

        /// <summary>
        /// If AppTitle is "Dash" and AppVersion is "1.0", the title reads "Dash v1.0".
        /// </summary>
        public string Title => AppTitle + " v" + AppVersion;

        private NavigationContext activeContext;
        public NavigationContext ActiveContext
        {
            get => activeContext;
            set
            {
                // The help panel is updated only when the context really changes and help is
                // shown.
                if (SetProperty(ref activeContext, value) && HelpInfo.ShowHelp)
                {
                    string text = null;
                    switch (value)
                    {
                        case NavigationContext.Dashboard:
                            text = Strings.HelpPanelDashboard;
                            break;
                        case NavigationContext.Graphs:
                            text = Strings.HelpPanelGraphs;
                            break;
                        case NavigationContext.LoggingSettings:
                            text = Strings.HelpPanelLogging;
                            break;
                        case NavigationContext.OperatingMode:
                            text = Strings.HelpPanelOperatingModes;
                            break;
                        case NavigationContext.System:
                            text = Strings.HelpPanelSystem;
                            break;
                    }
                    // A context with no case above leaves text null, and the help command still
                    // runs with that null.
                    ShowHelpCommand.Execute(text);
                }
            }
        }

        /// <summary>
        /// These defaults match the values ExecuteResetDashboardCommand restores.
        /// </summary>
        private bool useLogScaleForResistanceGraphs = true;
        public bool UseLogScaleForResistanceGraphs
        {
            get => useLogScaleForResistanceGraphs;
            set => SetProperty(ref useLogScaleForResistanceGraphs, value);
        }

        private bool enableGraphMouseTracking;
        public bool EnableGraphMouseTracking
        {
            get => enableGraphMouseTracking;
            set => SetProperty(ref enableGraphMouseTracking, value);
        }

        private bool enableGraphAutoFit = true;
        public bool EnableGraphAutoFit
        {
            get => enableGraphAutoFit;
            set => SetProperty(ref enableGraphAutoFit, value);
        }

        private AbscissaType graphAbscissaType;
        public AbscissaType GraphAbscissaType
        {
            get => graphAbscissaType;
            set => SetProperty(ref graphAbscissaType, value);
        }

        private IList<string> dataCacheBufferNames;
        public IList<string> DataCacheBufferNames
        {
            get => dataCacheBufferNames;
            private set => SetProperty(ref dataCacheBufferNames, value);
        }

        /// <summary>
        /// There is no backing field, so each read asks the service again and OnDataBuffersChanged
        /// has to raise the notification by hand.
        /// </summary>
        public IList<SeriesBuffer<double>> DataCacheBuffers => DataCacheService.GetDataCacheBuffers();

        private DelegateCommand<string> changeStoreDataFolderCommand;
        /// <summary>
        /// The predicate checks only for a device; the execute method also needs a logger and does
        /// nothing without one.
        /// </summary>
        public DelegateCommand<string> ChangeStoreDataFolderCommand => changeStoreDataFolderCommand ?? (changeStoreDataFolderCommand = new DelegateCommand<string>(ExecuteChangeStoreDataFolderCommand, path => DeviceInterface.IsNotNull()));

        private DelegateCommand setDefaultStoreDataFolderCommand;
        public DelegateCommand SetDefaultStoreDataFolderCommand => setDefaultStoreDataFolderCommand ?? (setDefaultStoreDataFolderCommand = new DelegateCommand(ExecuteSetDefaultStoreDataFolderCommand, () => DeviceInterface.IsNotNull()));

        private DelegateCommand openStoreDataFolderCommand;
        /// <summary>
        /// Enabled only when the logger already has a current file path; the cast throws
        /// InvalidCastException if the logger is not a CsvLogger.
        /// </summary>
        public DelegateCommand OpenStoreDataFolderCommand => openStoreDataFolderCommand ?? (openStoreDataFolderCommand = new DelegateCommand(ExecuteOpenStoreDataFolderCommand, () => DeviceInterface.IsNotNull() && DeviceInterface.Logger.IsNotNull() && !string.IsNullOrWhiteSpace(((CsvLogger)DeviceInterface.Logger).CurrentFilePath)));

        private DelegateCommand openFirmwareWindowCommand;
        /// <summary>
        /// Like the base start command, this needs a connected device and no running measurement.
        /// </summary>
        public DelegateCommand OpenFirmwareWindowCommand => openFirmwareWindowCommand ?? (openFirmwareWindowCommand = new DelegateCommand(ExecuteOpenFirmwareWindowCommand, () => DeviceInterface.IsNotNull() && !IsMeasuring));

        private DelegateCommand<bool> resetDashboardCommand;
        /// <summary>
        /// With no predicate this command is always enabled; its bool parameter is the silent flag.
        /// </summary>
        public DelegateCommand<bool> ResetDashboardCommand => resetDashboardCommand ?? (resetDashboardCommand = new DelegateCommand<bool>(ExecuteResetDashboardCommand));

        protected Func<UpdateFirmwareWindow> FirmwareWindow { get; private set; }

        protected IDataCacheService DataCacheService { get; private set; }

        protected IWindowService WindowService { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor has already read the device and measuring state, so DeviceInterface
        /// may be set before this body runs.
        /// </summary>
        public MainWindowViewModel(Func<UpdateFirmwareWindow> firmwareWindow, IAssemblyInfoService assemblyInfoService, IHelpService helpService, IDeviceService deviceService, IDataCacheService dataCacheService, INotificationService notificationService, IDialogService dialogService, IWindowService windowService) : base(assemblyInfoService, helpService, notificationService, dialogService, deviceService)
        {
            FirmwareWindow = firmwareWindow;

            WindowService = windowService;

            // The data cache service must be assigned before the reset below, because the reset
            // walks DataCacheBuffers.
            DataCacheService = dataCacheService;
            DataCacheService.DataBuffersChanged += OnDataBuffersChanged;

            // The name list starts empty and is filled only by the first DataBuffersChanged.
            DataCacheBufferNames = new List<string>();

            DeviceService.Initialize();

            // Passing true suppresses the success notification at startup.
            ExecuteResetDashboardCommand(true);
        }

        #endregion

        #region Protected Methods

        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            // The base call runs first so DeviceInterface already holds the new device when its
            // logger folder is set.
            base.OnDeviceChanged(sender, e);

            ExecuteSetDefaultStoreDataFolderCommand();

            // The base setter re-queries only its own commands, so the four commands defined here
            // are re-queried here.
            ChangeStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            SetDefaultStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            OpenStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            OpenFirmwareWindowCommand.RaiseCanExecuteChangedDispatched();
        }

        protected override void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            base.OnMeasurementStateChanged(sender, e);

            // Of the commands added here only the firmware command depends on IsMeasuring.
            OpenFirmwareWindowCommand.RaiseCanExecuteChangedDispatched();
        }

        protected void OnDataBuffersChanged(object sender, EventArgs e)
        {
            // A new list is built each time, so SetProperty sees a different reference and raises
            // the change.
            DataCacheBufferNames = DataCacheBuffers.Select(b => b.Name).ToList();

            OnPropertyChanged(nameof(DataCacheBuffers));
        }

        #endregion

        #region DelegateCommands

        private void ExecuteResetDashboardCommand(bool silent = false)
        {
            // The steps run in this order: folder, graph settings, buffers, device defaults, then
            // the event, so DashboardReset listeners see the restored values.
            ExecuteSetDefaultStoreDataFolderCommand();
            GraphAbscissaType = AbscissaType.DateTime;
            UseLogScaleForResistanceGraphs = true;
            EnableGraphMouseTracking = false;
            EnableGraphAutoFit = true;

            // reset data cache
            foreach (SeriesBuffer<double> buffer in DataCacheBuffers)
            {
                // Each buffer is disabled while its range, time and min and max values are reset,
                // and it ends enabled whatever its state was before.
                buffer.IsEnabled = false;
                buffer.End = -1;
                buffer.ResetTime();
                buffer.ResetMinMaxValues();
                buffer.IsEnabled = true;
            }

            // reset device properties to default
            DeviceService.RestoreDeviceDefaults();

            // Raised for silent and non-silent resets alike.
            DashboardReset?.Invoke(this, EventArgs.Empty);

            if (!silent)
            {
                NotificationService.Success(Strings.ResetDashboardMessage, Strings.ResetDashboardMessageTitle);
            }
        }

        /// <summary>
        /// For example, a path "C:\logs\a.csv" whose folder exists opens the dialog in "C:\logs"; a
        /// blank path or a missing folder keeps initialFolder as it was set.
        /// </summary>
        private void ExecuteChangeStoreDataFolderCommand(string path)
        {
            if (DeviceInterface.IsNotNull() && DeviceInterface.Logger.IsNotNull())
            {
                string initialFolder = "";
                if (!string.IsNullOrWhiteSpace(path))
                {
                    FileInfo fileInfo = new FileInfo(path);
                    if (fileInfo.Exists || Directory.Exists(fileInfo.DirectoryName))
                    {
                        initialFolder = new FileInfo(path).DirectoryName;
                    }
                }

                // The parameter is overwritten with the dialog result, and a null or blank result
                // leaves the logger folder unchanged.
                path = DialogService.OpenFolder(Strings.DialogStoreDataChangeFolderTitle, initialFolder);
                if (!string.IsNullOrWhiteSpace(path))
                {
                    ((CsvLogger)DeviceInterface.Logger).FolderPath = path;
                    // The open-folder predicate depends on the logger's file path, so it is
                    // re-queried after the folder changes.
                    OpenStoreDataFolderCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private void ExecuteSetDefaultStoreDataFolderCommand()
        {
            if (DeviceInterface.IsNotNull() && DeviceInterface.Logger.IsNotNull())
            {
                try
                {
                    // The default folder sits under LocalStoragePath; any exception is logged and
                    // swallowed so a device change or reset still completes.
                    string path = Path.Combine(LocalStoragePath, Settings.DefaultStoreDataFolder);
                    ((CsvLogger)DeviceInterface.Logger).FolderPath = path;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        private void ExecuteOpenStoreDataFolderCommand()
        {
            if (DeviceInterface.IsNotNull() && DeviceInterface.Logger.IsNotNull())
            {
                try
                {
                    // Opens the folder that contains the logger's current file, not the file
                    // itself; failures are only logged.
                    string path = ((CsvLogger)DeviceInterface.Logger).CurrentFilePath;
                    if (path.IsNotNull() && !string.IsNullOrWhiteSpace(path))
                    {
                        FileInfo fileInfo = new FileInfo(path);
                        Process.Start(fileInfo.DirectoryName);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        private void ExecuteOpenFirmwareWindowCommand()
        {
            // The factory is called on each execution, and ShowDialog blocks until the window
            // closes.
            FirmwareWindow().ShowDialog();
        }

        #endregion
    }
}
