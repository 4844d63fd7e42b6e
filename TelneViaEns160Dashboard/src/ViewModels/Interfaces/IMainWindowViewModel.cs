/*
 * Contract for the main window's view model. It exposes the active navigation context, switches
 * for graph display, the list of data cache series buffers the graphs read from, the selectable
 * operating modes and the commands the window binds to. The DashboardReset event lets views react
 * when the dashboard is reset.
 */
using System;
using System.Collections.Generic;

using TelneVia.Ens160Dashboard.Models;

using TelneVia.Common.Commands;

using TelviTia.min.Data;

namespace TelneVia.Ens160Dashboard.ViewModels.Interfaces
{
    public interface IMainWindowViewModel
    {
        event EventHandler DashboardReset;

        NavigationContext ActiveContext { get; set; }

        string Title { get; }

        bool UseLogScaleForResistanceGraphs { get; set; }

        bool EnableGraphMouseTracking { get; set; }

        bool EnableGraphAutoFit { get; set; }

        IList<SeriesBuffer<double>> DataCacheBuffers { get; }

        IEnumerable<object> OpModes { get; }

        DelegateCommand<bool> ResetDashboardCommand { get; }
        DelegateCommand<string> ChangeStoreDataFolderCommand { get; }
        DelegateCommand OpenFirmwareWindowCommand { get; }
        DelegateCommand OpenStoreDataFolderCommand { get; }
        DelegateCommand SetDefaultStoreDataFolderCommand { get; }
        DelegateCommand ViewTrimsCommand { get; }
    }
}
