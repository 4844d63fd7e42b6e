/*
 * Describes the main window's view model: the active navigation section, graph mouse-tracking and
 * auto-fit switches, the cached series buffers, a DashboardReset event, and commands for resetting
 * the dashboard and choosing, opening or defaulting the data storage folder.
 */
using System;
using System.Collections.Generic;

using TelviTia.min.Data;

using TelneVia.Common.Commands;
using TelneVia.Ens21xDashboard.Models;


namespace TelneVia.Ens21xDashboard.ViewModels.Interfaces
{
    public interface IMainWindowViewModel
    {
        event EventHandler DashboardReset;


        NavigationContext ActiveContext { get; set; }


        string Title { get; }

        bool EnableGraphMouseTracking { get; set; }
        bool EnableGraphAutoFit { get; set; }

        /// <summary>
        /// Uses the same SeriesBuffer&lt;double&gt; list type that IDataCacheService returns from
        /// GetDataCacheBuffers.
        /// </summary>
        IList<SeriesBuffer<double>> DataCacheBuffers { get; }

        //
        // Commands
        //

        DelegateCommand<bool> ResetDashboardCommand { get; }

        DelegateCommand<string> ChangeStoreDataFolderCommand { get; }

        DelegateCommand OpenStoreDataFolderCommand { get; }

        DelegateCommand SetDefaultStoreDataFolderCommand { get; }
    }
}
