/*
 * Firmware update window view model contract, marked Obsolete so that any use is flagged at build
 * time. It exposes busy state, the current file, an update command and a completion event.
 */
using TelneVia.Common.Commands;
using System;

namespace TelneVia.Apc1Dashboard.ViewModels.Interfaces
{
    [Obsolete]
    public interface IUpdateFirmwareWindowViewModel
    {
        event EventHandler UpdateCompleted;

        #region Properties

        bool IsBusy { get; set; }
        string CurrentFile { get; set; }

        DelegateCommand UpdateFirmwareCommand { get; }
        #endregion Properties

    }
}
