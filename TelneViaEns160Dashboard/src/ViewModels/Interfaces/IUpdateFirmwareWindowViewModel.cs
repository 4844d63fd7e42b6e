/*
 * Contract for the firmware update window: a busy flag, the current file, a DownloadFirmwareTask
 * nested in ENS160, the update command and an UpdateCompleted event for listeners.
 */
using TelneVia.Common.Commands;
using static TelneVia.Usb.Hid.ENS160;

namespace TelneVia.Ens160Dashboard.ViewModels.Interfaces
{
	public interface IUpdateFirmwareWindowViewModel
	{
		event System.EventHandler UpdateCompleted;

		bool IsBusy { get; set; }

		string CurrentFile { get; set; }

		DownloadFirmwareTask DownloadTask { get; set; }

		DelegateCommand UpdateFirmwareCommand { get; }
	}
}
