/*
 * Main window contract: ActiveContext picks the NavigationContext, two flags control graph mouse
 * tracking and auto-fit, DataCacheBuffers exposes the sample buffers, and GraphReset is the event
 * for graph resets.
 */
using System;
using System.Collections.Generic;
using TelneVia.Common.Commands;
using TelneVia.Ens220Dashboard.Models;
using TelviTia.min.Data;

namespace TelneVia.Ens220Dashboard.ViewModels.Interfaces
{
    public interface IMainWindowViewModel
    {
        event EventHandler GraphReset;

        NavigationContext ActiveContext { get; set; }
        string Title { get; }
        bool EnableGraphMouseTracking { get; set; }
        bool EnableGraphAutoFit { get; set; }
        IList<SeriesBuffer<double>> DataCacheBuffers { get; }
        DelegateCommand<bool> ResetDashboardCommand { get; }
        DelegateCommand<string> ChangeStoreDataFolderCommand { get; }
        DelegateCommand OpenStoreDataFolderCommand { get; }
        DelegateCommand SetDefaultStoreDataFolderCommand { get; }
        /// <summary>
        /// ConfigurationContext executes this with a null parameter after a user-driven setting
        /// change.
        /// </summary>
        DelegateCommand ChangeSettingCommand { get; }
    }
}
