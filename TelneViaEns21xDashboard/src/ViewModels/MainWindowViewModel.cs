/*
 * Combines the help panel, graph display settings, the list of cached data buffers and the CSV
 * logger's storage folder into the main window's bindable state. The constructor subscribes to
 * buffer changes and initializes the device service. It then runs a silent reset, which points the
 * logger at the default folder, resets graph settings and every buffer, restores device defaults
 * and raises DashboardReset. On a device change the folder goes back to its default and the three
 * folder commands re-query whether they can run. Folder commands cast DeviceInterface.Logger to
 * CsvLogger and do nothing while there is no device or no logger.
 */
using TelviTia.min.Data;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens21xDashboard.Localization;
using TelneVia.Ens21xDashboard.Models;
using TelneVia.Ens21xDashboard.Services.Interfaces;
using TelneVia.Ens21xDashboard.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SeriesBuffer = TelviTia.min.Data.SeriesBuffer<double>;


namespace TelneVia.Ens21xDashboard.ViewModels
{
    /// <summary>
    /// View-Model for accessing and changing the <see cref="Window"/> of the application.
    /// </summary>
    public class MainWindowViewModel : DeviceInterfaceViewModelBase, IMainWindowViewModel
    {

        #region "Service Properties"

        /// <summary>
        /// Assigned once in the constructor; DataCacheBuffers and the buffer-name list both read
        /// through it.
        /// </summary>
        protected IDataCacheService DataCacheService { get; private set; }
        protected IWindowService WindowService { get; private set; }

        #endregion "Service Properties"


        #region "Public Properties"

        /// <summary>
        /// Built on every read from the base class metadata, so a title of "Dashboard" and version
        /// "1.0.0" give "Dashboard v1.0.0".
        /// </summary>
        public string Title => AppTitle + " v" + AppVersion;

        public NavigationContext ActiveContext
        {
            get => activeContext;
            set
            {
                // Help text is swapped only when the context really changes (SetProperty returns
                // false for an equal value) and the help panel is already open, so navigating
                // never opens a closed panel.
                if (SetProperty(ref activeContext, value) && HelpInfo.ShowHelp)
                {
                    // A context with no case leaves this null, and ShowHelpCommand then sets the
                    // help text to null while keeping the panel shown.
                    string helpText = null;
                    switch (value)
                    {
                        case NavigationContext.Dashboard:
                            helpText = Strings.HelpPanelDashboard;
                            break;
                        case NavigationContext.Graphs:
                            helpText = Strings.HelpPanelGraphs;
                            break;
                        case NavigationContext.LoggingSettings:
                            helpText = Strings.HelpPanelLogging;
                            break;
                        case NavigationContext.OperatingMode:
                            helpText = Strings.HelpPanelOperatingModes;
                            break;
                        case NavigationContext.System:
                            helpText = Strings.HelpPanelSystem;
                            break;
                    }
                    ShowHelpCommand.Execute(helpText);
                }
            }
        }
        private NavigationContext activeContext;

        public bool EnableGraphMouseTracking
        {
            get => enableGraphMouseTracking;
            set => SetProperty(ref enableGraphMouseTracking, value);
        }
        private bool enableGraphMouseTracking;

        public bool EnableGraphAutoFit
        {
            get => enableGraphAutoFit;
            set => SetProperty(ref enableGraphAutoFit, value);
        }

        /// <summary>
        /// Holds the default AbscissaType only until the constructor's reset sets it to DateTime.
        /// </summary>
        public AbscissaType GraphAbscissaType
        {
            get => graphAbscissaType;
            set => SetProperty(ref graphAbscissaType, value);
        }
        private AbscissaType graphAbscissaType;

        /// <summary>
        /// Always replaced with a new list rather than edited in place, so SetProperty sees a
        /// different reference and raises the change.
        /// </summary>
        public IList<string> DataCacheBufferNames
        {
            get => dataCacheBufferNames;
            private set => SetProperty(ref dataCacheBufferNames, value);
        }
        private IList<string> dataCacheBufferNames;

        /// <summary>
        /// Listbox wrapper.
        /// </summary>
        /// Prevents exception thrown from listbox's value binding after cache buffers are cleared
        public IList<SeriesBuffer> DataCacheBuffers => DataCacheService.GetDataCacheBuffers();

        #endregion "Public Properties"


        #region "Events"

        /// <summary>
        /// Raised at the end of every reset, after buffers and device defaults are reset; the
        /// graphs view subscribes to it to clear and refit its plots.
        /// </summary>
        public event EventHandler DashboardReset;

        #endregion "Events"


        #region "Commands"

        /// <summary>
        /// Changes the data storage folder path.
        /// </summary>
        public DelegateCommand<string> ChangeStoreDataFolderCommand => changeStoreDataFolderCommand ??= new DelegateCommand<string>(ExecuteChangeStoreDataFolderCommand, path => DeviceInterface != null);
        /// <summary>
        /// Each command is created on first read through ??= and cached in its field, so later
        /// reads return the same instance and its CanExecute subscribers stay attached.
        /// </summary>
        private DelegateCommand<string> changeStoreDataFolderCommand;

        /// <summary>
        /// Sets the data storage folder path to its default.
        /// </summary>
        public DelegateCommand SetDefaultStoreDataFolderCommand => setDefaultStoreDataFolderCommand ??= new DelegateCommand(ExecuteSetDefaultStoreDataFolderCommand, () => DeviceInterface != null);
        private DelegateCommand setDefaultStoreDataFolderCommand;

        /// <summary>
        /// Opens the data storage folder.
        /// </summary>
        public DelegateCommand OpenStoreDataFolderCommand => openStoreDataFolderCommand ??= new DelegateCommand(ExecuteOpenStoreDataFolderCommand, () => DeviceInterface != null && DeviceInterface.Logger != null && !string.IsNullOrWhiteSpace(((CsvLogger)DeviceInterface.Logger).CurrentFilePath));
        /// <summary>
        /// Unlike the other two folder commands, opening needs a logger with a non-blank
        /// CurrentFilePath; its CanExecute is re-queried after a folder change and on each device
        /// change.
        /// </summary>
        private DelegateCommand openStoreDataFolderCommand;

        /// <summary>
        /// Resets the dashboard settings.
        /// </summary>
        public DelegateCommand<bool> ResetDashboardCommand => resetDashboardCommand ??= new DelegateCommand<bool>(ExecuteResetDashboardCommand);
        private DelegateCommand<bool> resetDashboardCommand;

        #endregion "Commands"


        #region "Constructor"

        /// <summary>
        /// Starts true to match the value the reset restores.
        /// </summary>
        bool enableGraphAutoFit = true;

        /// <summary>
        /// The base constructor reads metadata and help info before this body runs.
        /// </summary>
        public MainWindowViewModel(IAssemblyInfoService assemblyInfoService, IHelpService helpService, IDeviceService deviceService, IDataCacheService dataCacheService, INotificationService notificationService, IDialogService dialogService, IWindowService windowService) : base(assemblyInfoService, helpService, notificationService, dialogService, deviceService)
        {
            WindowService = windowService;
            DataCacheService = dataCacheService;

            // Subscribe to data cache events
            DataCacheService.DataBuffersChanged += OnDataBuffersChanged;

            // Gives the property a non-null empty list until the first buffer change replaces it.
            DataCacheBufferNames = new List<string>();

            // Initialized before the silent reset, which calls RestoreDeviceDefaults on this
            // service.
            DeviceService.Initialize();

            // Reset to defaults; cannot fail at this point
            ExecuteResetDashboardCommand(silent: true);
        }

        #endregion "Constructor"


        #region "Commands and Services"

        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            // The base handler runs first so DeviceInterface refers to the new device before the
            // folder is reset and the commands are re-queried.
            base.OnDeviceChanged(sender, e);

            // Reset path to default to prevent conflicts
            ExecuteSetDefaultStoreDataFolderCommand();

            // Update commands
            ChangeStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            SetDefaultStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            OpenStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
        }

        /// <summary>
        /// Only forwards to the base handler; measurement state needs no extra handling here.
        /// </summary>
        protected override void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            base.OnMeasurementStateChanged(sender, e);
        }

        protected void OnDataBuffersChanged(object sender, EventArgs e)
        {
            // Rebuilds the names from the service's current buffers, e.g. buffers named A and B
            // give ["A", "B"].
            DataCacheBufferNames = DataCacheBuffers.Select(b => b.Name).ToList();
            // DataCacheBuffers has no backing field to raise a change, so listeners are told by
            // hand to read it again.
            OnPropertyChanged(nameof(DataCacheBuffers)); // Notify related references
        }

        /// <summary>
        /// Performs the same reset in both modes; silent only suppresses the success notification,
        /// as the constructor needs.
        /// </summary>
        private void ExecuteResetDashboardCommand(bool silent = false)
        {
            // Reset settings to their default values
            ExecuteSetDefaultStoreDataFolderCommand();

            GraphAbscissaType = AbscissaType.DateTime;
            EnableGraphMouseTracking = false;
            EnableGraphAutoFit = true;

            // Each buffer is disabled while its End is set to -1 and its time and min/max values
            // are cleared, then enabled again; the graphs view treats an End below 0 as having no
            // samples.
            foreach (var b in DataCacheBuffers)
            {
                b.IsEnabled = false;
                b.End = -1;
                b.ResetTime();
                b.ResetMinMaxValues();
                b.IsEnabled = true;
            }

            // Device defaults are restored after the local settings, and only then is
            // DashboardReset raised.
            DeviceService.RestoreDeviceDefaults();

            DashboardReset?.Invoke(this, EventArgs.Empty);
            if (!silent)
            {
                NotificationService.Success(Strings.ResetDashboardMessage, Strings.ResetDashboardMessageTitle);
            }
        }

        /// <summary>
        /// The path argument is the current file path; it only chooses where the folder dialog
        /// starts.
        /// </summary>
        private void ExecuteChangeStoreDataFolderCommand(string path)
        {
            if (DeviceInterface != null)
            {
                if (DeviceInterface.Logger != null)
                {
                    string dirPath = "";

                    // If current path casts to DirectoryInfo, show that location as the starting point to the user
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        // The dialog starts in the file's folder if the file exists or its folder
                        // exists; otherwise it starts with an empty string. For example,
                        // "C:\data\log.csv" with C:\data present gives "C:\data".
                        FileInfo fileInfo = new FileInfo(path);
                        if (fileInfo.Exists || Directory.Exists(fileInfo.DirectoryName))
                        {
                            dirPath = (new FileInfo(path)).DirectoryName;
                        }
                    }

                    // Show selection dialog
                    path = DialogService.OpenFolder(Strings.DialogStoreDataChangeFolderTitle, dirPath);

                    // Update path
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        ((CsvLogger)DeviceInterface.Logger).FolderPath = path;
                        // A blank result, such as a cancelled dialog, leaves the folder unchanged;
                        // otherwise the open command is re-queried because the logger now writes
                        // elsewhere.
                        OpenStoreDataFolderCommand.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        /// <summary>
        /// The default folder is Settings.DefaultStoreDataFolder combined under the application's
        /// LocalStoragePath.
        /// </summary>
        private void ExecuteSetDefaultStoreDataFolderCommand()
        {
            if (DeviceInterface != null)
            {
                if (DeviceInterface.Logger != null)
                {
                    try
                    {
                        string path = Path.Combine(LocalStoragePath, Settings.DefaultStoreDataFolder);
                        ((CsvLogger)DeviceInterface.Logger).FolderPath = path;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from building the path or setting it on the logger are logged
                        // and not rethrown, so a reset or device change continues.
                        Log.Exception(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the folder that holds the logger's current file by passing the directory path to
        /// Process.Start.
        /// </summary>
        private void ExecuteOpenStoreDataFolderCommand()
        {
            if (DeviceInterface != null)
            {
                if (DeviceInterface.Logger != null)
                {
                    try
                    {
                        string path = ((CsvLogger)DeviceInterface.Logger).CurrentFilePath;
                        if (path != null && !string.IsNullOrWhiteSpace(path))
                        {
                            FileInfo fileInfo = new FileInfo(path);
                            Process.Start(fileInfo.DirectoryName);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure to start the folder process is logged rather than thrown to
                        // the command caller.
                        Log.Exception(ex);
                    }
                }
            }
        }

        #endregion "Commands and Services"

    }
}
