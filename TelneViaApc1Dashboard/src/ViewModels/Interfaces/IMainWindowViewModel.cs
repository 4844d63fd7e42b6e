/*
 * Main window view model contract. It holds the active navigation section, the graph options for
 * log-scale resistance axes, mouse tracking and auto-fit, and the cached series buffers that
 * graphs read. It also exposes commands to reset the dashboard, to change, open or restore the
 * data storage folder, and to open the firmware window. DashboardReset lets listeners react to a
 * reset.
 */
using TelviTia.min.Data;
using TelneVia.Apc1Dashboard.Models;
using TelneVia.Common.Commands;
using System;
using System.Collections.Generic;

namespace TelneVia.Apc1Dashboard.ViewModels.Interfaces
{
    public interface IMainWindowViewModel
    {
        #region Events

        event EventHandler DashboardReset;

        #endregion Events

        #region Properties

        NavigationContext ActiveContext { get; set; }
        string Title { get; }
        bool UseLogScaleForResistanceGraphs { get; set; }
        bool EnableGraphMouseTracking { get; set; }
        bool EnableGraphAutoFit { get; set; }
        IList<SeriesBuffer<double>> DataCacheBuffers { get; }

        DelegateCommand<bool> ResetDashboardCommand { get; }
        DelegateCommand<string> ChangeStoreDataFolderCommand { get; }
        DelegateCommand OpenFirmwareWindowCommand { get; }
        DelegateCommand OpenStoreDataFolderCommand { get; }
        DelegateCommand SetDefaultStoreDataFolderCommand { get; }

        #endregion Properties

    }
}
