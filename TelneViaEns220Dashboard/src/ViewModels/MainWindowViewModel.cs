/*
 * Drives the main window on top of the device base view model: navigation with context help, graph
 * display options, series buffer names, configuration scenarios and the logger's storage folder.
 * The constructor subscribes to DataBuffersChanged and builds the scenarios before
 * DeviceService.Initialize, because a device initialized there raises DeviceAfterInit, whose
 * handler selects the first scenario. It then runs a silent dashboard reset. Choosing a scenario
 * copies its settings onto the device, and ChangeSettingCommand moves the selection to the Custom
 * entry unless a scenario is being applied.
 */
using TelviTia.min.Data;
using System;
using System.Linq;
using System.Collections.Generic;
using TelneVia.Common.Commands;
using TelneVia.Ens220Dashboard.Services.Interfaces;
using TelneVia.Ens220Dashboard.Models;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using TelneVia.Ens220Dashboard.Localization;
using TelneVia.Common.Services.Interfaces;
using System.Collections.ObjectModel;
using System.IO;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelneVia.Devices.Ens220;

namespace TelneVia.Ens220Dashboard.ViewModels
{
    public class MainWindowViewModel : DeviceInterfaceViewModelBase, IMainWindowViewModel
    {

        #region ViewModel properties

        public event EventHandler GraphReset;

        public string Title { get { return AppTitle + " v" + AppVersion; } }

        private NavigationContext activeContext;

        public NavigationContext ActiveContext
        {
            get { return activeContext; }
            set
            {
                if (SetProperty(ref activeContext, value))
                {
                    // Help text is pushed only while the help panel is showing; a context without
                    // a case passes null to ShowHelpCommand.
                    if (HelpInfo.ShowHelp == true)
                    {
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

                            case NavigationContext.Configuration:
                                helpText = Strings.HelpPanelOperatingModes;
                                break;

                            case NavigationContext.System:
                                helpText = Strings.HelpPanelSystem;
                                break;

                            default:
                                break;
                        }

                        ShowHelpCommand.Execute(helpText);
                    }
                }
            }
        }

        private bool enableGraphMouseTracking = false;

        public bool EnableGraphMouseTracking
        {
            get { return enableGraphMouseTracking; }
            set { SetProperty(ref enableGraphMouseTracking, value); }
        }

        private bool enableGraphAutoFit = true;

        public bool EnableGraphAutoFit
        {
            get { return enableGraphAutoFit; }
            set { SetProperty(ref enableGraphAutoFit, value); }
        }

        private AbscissaType graphAbscissaType;

        public AbscissaType GraphAbscissaType
        {
            get { return graphAbscissaType; }
            set { SetProperty(ref graphAbscissaType, value); }
        }

        private IList<string> dataCacheBufferNames;

        public IList<string> DataCacheBufferNames
        {
            get { return dataCacheBufferNames; }
            private set { SetProperty(ref dataCacheBufferNames, value); }
        }

        private bool showSettings = true;

        public bool ShowSettings
        {
            get { return showSettings; }
            set { SetProperty(ref showSettings, value); }
        }

        public IList<SeriesBuffer<double>> DataCacheBuffers
        {
            // Returns the service's shared list itself. OnDataBuffersChanged raises this property
            // because the list object stays the same when its contents change.
            get { return DataCacheService.GetDataCacheBuffers(); }
        }

        public ObservableCollection<ConfigurationScenario> ConfigurationScenarios { get; } = new ObservableCollection<ConfigurationScenario>();

        /// <summary>
        /// Has null Settings, so selecting it skips the copy in SelectedScenario and the device
        /// keeps its current settings.
        /// </summary>
        protected ConfigurationScenario CustomScenario { get; private set; }

        /// <summary>
        /// True only while SelectedScenario writes a preset to the device, so ChangeSettingCommand
        /// does not turn those writes into a switch to Custom.
        /// </summary>
        private bool disableChangeToCustom;

        private ConfigurationScenario selectedScenario;

        public ConfigurationScenario SelectedScenario
        {
            get { return selectedScenario; }
            set
            {
                SetProperty(ref selectedScenario, value);
                // The selection is stored in every case, but the preset is pushed only when a
                // device is present and the preset has settings.
                if (DeviceInterface != null && value.Settings != null)
                {
                    disableChangeToCustom = true;
                    DeviceInterface.Settings.SetData(value.Settings);
                    // The preset's interval is applied as well; for example, the sports scenario
                    // sets T_50.
                    MeasurementInterval = value.MeasurementInterval;
                    disableChangeToCustom = false;
                }
            }
        }

        #endregion ViewModel properties

        #region ViewModel commands

        DelegateCommand<string> changeStoreDataFolderCommand;
        DelegateCommand setDefaultStoreDataFolderCommand;
        DelegateCommand openStoreDataFolderCommand;
        DelegateCommand<bool> resetDashboardCommand;
        DelegateCommand resetGraphsCommand;
        DelegateCommand changeSettingCommand;

        public DelegateCommand<string> ChangeStoreDataFolderCommand
        {
            get
            {
                // The folder commands need a device because the logger belongs to it.
                return changeStoreDataFolderCommand ??
                    (changeStoreDataFolderCommand = new DelegateCommand<string>(
                        ExecuteChangeStoreDataFolderCommand,
                        (path) => { return DeviceInterface != null; }));
            }
        }

        public DelegateCommand SetDefaultStoreDataFolderCommand
        {
            get
            {
                return setDefaultStoreDataFolderCommand ??
                    (setDefaultStoreDataFolderCommand = new DelegateCommand(
                        ExecuteSetDefaultStoreDataFolderCommand,
                        () => { return DeviceInterface != null; }));
            }
        }

        public DelegateCommand OpenStoreDataFolderCommand
        {
            get
            {
                return openStoreDataFolderCommand ??
                    (openStoreDataFolderCommand = new DelegateCommand(
                        ExecuteOpenStoreDataFolderCommand,
                        () =>
                        {
                            // Enabled only once the logger reports a current file, since the
                            // folder that is opened is that file's directory.
                            return DeviceInterface != null &&
                                DeviceInterface.Logger != null &&
                                !string.IsNullOrWhiteSpace(DeviceInterface.Logger.CurrentFilePath);
                        }));
            }
        }

        public DelegateCommand<bool> ResetDashboardCommand
        {
            get
            {
                return resetDashboardCommand ?? (resetDashboardCommand = new DelegateCommand<bool>(ExecuteResetDashboardCommand));
            }
        }

        public DelegateCommand ResetGraphsCommand
        {
            get
            {
                // Graphs can be reset only while no measurement runs; OnDeviceChanged and
                // OnMeasurementStateChanged re-evaluate this.
                return resetGraphsCommand ?? (resetGraphsCommand = new DelegateCommand(ExecuteResetGraphsCommand, () => { return DeviceInterface != null && !IsMeasuring; }));
            }
        }

        public DelegateCommand ChangeSettingCommand
        {
            get
            {
                return changeSettingCommand ?? (changeSettingCommand = new DelegateCommand(() =>
                {
                    // Moves the selection to Custom whenever a setting changes outside
                    // SelectedScenario. Custom has no settings, so the values already on the
                    // device are kept.
                    if (!disableChangeToCustom)
                        SelectedScenario = CustomScenario;
                }));
            }
        }

        #endregion ViewModel commands

        #region Services

        protected IDataCacheService DataCacheService { get; private set; }

        protected IWindowService WindowService { get; private set; }

        #endregion Services

        public MainWindowViewModel(
            IAssemblyInfoService assemblyInfoService,
            IHelpService helpService,
            IDeviceService deviceService,
            IDataCacheService dataCacheService,
            INotificationService notificationService,
            IDialogService dialogService,
            IWindowService windowService
            ) : base(assemblyInfoService, helpService, notificationService, dialogService, deviceService)
        {
            WindowService = windowService;
            DataCacheService = dataCacheService;
            // Subscribed before DeviceService.Initialize, so buffers built for a device found at
            // start-up already update the name list.
            DataCacheService.DataBuffersChanged += OnDataBuffersChanged;
            // Starts as an empty list and is replaced only by OnDataBuffersChanged.
            DataCacheBufferNames = new List<string>();

            // fill config scenarios
            InitScenarios();

            // May select and initialize a device at once, raising DeviceChanged and
            // DeviceAfterInit into this view model. InitScenarios has run by then, so
            // ConfigurationScenarios.First() finds entries.
            DeviceService.Initialize();
            // Silent so no notification appears at start-up; the reset also applies the defaults
            // to any device found during Initialize.
            ExecuteResetDashboardCommand(true);
        }

        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            base.OnDeviceChanged(sender, e);
            // Points the new device's logger at the default folder, then re-evaluates the commands
            // that depend on having a device.
            ExecuteSetDefaultStoreDataFolderCommand();
            ChangeStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            SetDefaultStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            OpenStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();
            ResetGraphsCommand.RaiseCanExecuteChangedDispatched();
        }

        protected override void OnDeviceAfterInit(object sender, EventArgs e)
        {
            base.OnDeviceAfterInit(sender, e);
            // The first scenario is applied only to an idle device, so a device that is already
            // measuring keeps its settings.
            if (DeviceInterface != null && !DeviceInterface.MeasurementIsRunning && !IsMeasuring)
            {
                SelectedScenario = ConfigurationScenarios.First();
            }
        }

        protected override void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            base.OnMeasurementStateChanged(sender, e);
            ResetGraphsCommand.RaiseCanExecuteChangedDispatched();
        }

        protected void OnDataBuffersChanged(object sender, EventArgs e)
        {
            // With a co-device, all seven buffer names are listed; otherwise only the first three,
            // which DataCacheService adds for the primary device. Attaching a co-device raises
            // this handler through UpdateCoDeviceState, and the list grows from 3 to 7. An empty
            // buffer list gives an empty name list either way.
            if (DeviceInterface != null && DeviceInterface.CoDevice != null)
            {
                DataCacheBufferNames = DataCacheBuffers.Select(b => b.Name).ToList();
            }
            else
            {
                DataCacheBufferNames = DataCacheBuffers.Select(b => b.Name).Take(3).ToList();
            }
            OnPropertyChanged(nameof(DataCacheBuffers));
        }

        protected void InitScenarios()
        {
            // Six presets pair measurement settings with a standby interval. Their order matters,
            // because the first one is applied on device init and on reset.
            ConfigurationScenario[] defaultScenarios = {
                new ConfigurationScenario
                {
                    Name = Strings.ConfigScenarioUltraLowNoise,
                    Settings = new Ens220.MeasurementSettings
                    {
                        // Pressure Sensor (pressure, temperature)
                        PressureConversionTime = Ens220.PressureConversionTime.Trep_2,
                        PressureTemperatureRatio = Ens220.PressureTemperatureRatio.R_0,
                        OversamplingOfPressure = Ens220.Oversampling.O_7,
                        OversamplingOfTemperature = Ens220.Oversampling.O_7
                    },
                    MeasurementInterval = StandbyTimeDelay.T_0
                },
                new ConfigurationScenario
                {
                    Name = Strings.ConfigScenarioHeightTracking,
                    Settings = new Ens220.MeasurementSettings
                    {
                        // Pressure Sensor (pressure, temperature)
                        PressureConversionTime = Ens220.PressureConversionTime.Trep_2,
                        PressureTemperatureRatio = Ens220.PressureTemperatureRatio.R_3,
                        OversamplingOfPressure = Ens220.Oversampling.O_5,
                        OversamplingOfTemperature = Ens220.Oversampling.O_3
                    },
                    MeasurementInterval = StandbyTimeDelay.T_0
                },
                new ConfigurationScenario
                {
                    Name = Strings.ConfigScenarioSports,
                    Settings = new Ens220.MeasurementSettings
                    {
                        // Pressure Sensor (pressure, temperature)
                        PressureConversionTime = Ens220.PressureConversionTime.Trep_2,
                        PressureTemperatureRatio = Ens220.PressureTemperatureRatio.R_0,
                        OversamplingOfPressure = Ens220.Oversampling.O_2,
                        OversamplingOfTemperature = Ens220.Oversampling.O_2
                    },
                    MeasurementInterval = StandbyTimeDelay.T_50
                },
                new ConfigurationScenario
                {
                    Name = Strings.ConfigScenarioHvac,
                    Settings = new Ens220.MeasurementSettings
                    {
                        // Pressure Sensor (pressure, temperature)
                        PressureConversionTime = Ens220.PressureConversionTime.Trep_1,
                        PressureTemperatureRatio = Ens220.PressureTemperatureRatio.R_0,
                        OversamplingOfPressure = Ens220.Oversampling.O_2,
                        OversamplingOfTemperature = Ens220.Oversampling.O_2
                    },
                    MeasurementInterval = StandbyTimeDelay.T_1000
                },
                new ConfigurationScenario
                {
                    Name = Strings.ConfigScenarioBarometer,
                    Settings = new Ens220.MeasurementSettings
                    {
                        // Pressure Sensor (pressure, temperature)
                        PressureConversionTime = Ens220.PressureConversionTime.Trep_0,
                        PressureTemperatureRatio = Ens220.PressureTemperatureRatio.R_0,
                        OversamplingOfPressure = Ens220.Oversampling.O_0,
                        OversamplingOfTemperature = Ens220.Oversampling.O_0
                    },
                    MeasurementInterval = StandbyTimeDelay.T_60000
                },
                new ConfigurationScenario
                {
                    Name = Strings.ConfigScenarioHighestDataRate,
                    Settings = new Ens220.MeasurementSettings
                    {
                        // Pressure Sensor (pressure, temperature)
                        PressureConversionTime = Ens220.PressureConversionTime.Trep_0,
                        PressureTemperatureRatio = Ens220.PressureTemperatureRatio.R_6,
                        OversamplingOfPressure = Ens220.Oversampling.O_0,
                        OversamplingOfTemperature = Ens220.Oversampling.O_0
                    },
                    MeasurementInterval = StandbyTimeDelay.T_0
                }
            };

            // Custom carries null settings, so selecting it never writes to the device.
            CustomScenario = new ConfigurationScenario { Name = Strings.ConfigScenarioCustom, Settings = null };

            // Clearing first keeps a repeated call from duplicating entries, and Custom is
            // appended after the presets.
            this.ConfigurationScenarios.Clear();
            foreach (var scenario in defaultScenarios)
            {
                ConfigurationScenarios.Add(scenario);
            }
            ConfigurationScenarios.Add(CustomScenario);
        }

        private void ExecuteResetDashboardCommand(bool silent = false)
        {
            // Restores the UI defaults and, for an idle device, the first scenario; the silent
            // flag only suppresses the success notification.
            ExecuteSetDefaultStoreDataFolderCommand();
            GraphAbscissaType = AbscissaType.DateTime;
            EnableGraphMouseTracking = false;
            EnableGraphAutoFit = true;
            ShowSettings = true;

            EnableMovingAverage = false;
            MovingAverageSamples = Ens220.MovingAverageSamples.N_10;

            // Set before the scenario, which overrides it with the preset's own interval when a
            // device is idle.
            MeasurementInterval = StandbyTimeDelay.T_0;

            if (DeviceInterface != null && !DeviceInterface.MeasurementIsRunning && !IsMeasuring)
            {
                SelectedScenario = ConfigurationScenarios.FirstOrDefault();
            }

            ExecuteResetGraphsCommand();
            DeviceService.RestoreDeviceDefaults();
            // RestoreDeviceDefaults has just set the logger interval to 1.0. This line overwrites
            // it with 0.1 even if the property already held 100, because the setter always writes
            // to the logger.
            MeasurementLoggerIntervalMs = 100;

            if (!silent)
            {
                NotificationService.Success(Strings.ResetDashboardMessage, Strings.ResetDashboardMessageTitle);
            }
        }

        private void ExecuteResetGraphsCommand()
        {
            foreach (var buffer in DataCacheBuffers)
            {
                // Each buffer is disabled while its range, time and min/max values are reset and
                // is enabled again afterwards. GraphReset is raised once, after all buffers are
                // done.
                buffer.IsEnabled = false; // temporary disable while resetting buffer
                buffer.End = -1;
                buffer.ResetTime();
                buffer.ResetMinMaxValues();
                buffer.IsEnabled = true;
            }
            GraphReset?.Invoke(this, EventArgs.Empty);
        }

        private void ExecuteChangeStoreDataFolderCommand(string path)
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                string initDirectory = "";
                // The current path only seeds the dialog's start folder. For an existing file, or
                // a path whose directory exists, that directory is used: a path in an existing
                // C:\Data folder starts the dialog at C:\Data. Otherwise the dialog starts with an
                // empty folder.
                if (!string.IsNullOrWhiteSpace(path))
                {
                    var directoryInfo = new FileInfo(path);
                    if (directoryInfo.Exists || Directory.Exists(directoryInfo.DirectoryName))
                        initDirectory = new FileInfo(path).DirectoryName;
                }

                path = DialogService.OpenFolder(Strings.DialogStoreDataChangeFolderTitle, initDirectory);
                // A blank result leaves the logger's folder unchanged.
                if (!string.IsNullOrWhiteSpace(path))
                {
                    DeviceInterface.Logger.FolderPath = path;
                    // Open is re-evaluated because it depends on the logger's current file.
                    OpenStoreDataFolderCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private void ExecuteSetDefaultStoreDataFolderCommand()
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                try
                {
                    // Combines the app's local storage path with the configured default folder
                    // name; errors from building or assigning the path are only logged.
                    var folderPath = Path.Combine(LocalStoragePath, Settings.DefaultStoreDataFolder);
                    DeviceInterface.Logger.FolderPath = folderPath;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        private void ExecuteOpenStoreDataFolderCommand()
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                try
                {
                    // Opens the directory of the file the logger is writing through Process.Start;
                    // any failure is logged.
                    var path = DeviceInterface.Logger.CurrentFilePath;
                    if (path != null && !string.IsNullOrWhiteSpace(path))
                    {
                        var fileInfo = new FileInfo(path);
                        System.Diagnostics.Process.Start(fileInfo.DirectoryName);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }
    }
}
