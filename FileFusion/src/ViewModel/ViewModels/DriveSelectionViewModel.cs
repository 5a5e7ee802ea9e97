/*
 * Lists the drives that are ready and have a non-zero size, each as a FusionDrive row. When the
 * start command runs, it builds a drive scan configuration from the selected roots and the expert
 * settings. It then publishes a navigation message to the scan page, which runs the scan itself.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using FileFusion.Interfaces;
using FileFusion.Model;
using FileFusion.Model.Messages;
using FusionGlobal.Enums;
using FusionGlobal.Models;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    ///     DriveSelectionViewModel: the ready drives as FusionDrive rows; starts a scan of the
    ///     selected ones.
    /// </summary>
    public class DriveSelectionViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;
        private readonly IConfigurationService _configurationService;

        public ObservableCollection<FusionDrive> Drives { get; }

        public ICommand StartScanCommand { get; }

        public DriveSelectionViewModel(IAbLog log,
                                       IMessageHub messageHub,
                                       IConfigurationService configurationService,
                                       FusionDrive.Factory driveFactory)
        {
            _log = log;
            _messageHub = messageHub;
            _configurationService = configurationService;

            // IsReady is tested first because DriveInfo.TotalSize throws on a drive that is not
            // ready, such as an empty optical drive.
            Drives = new ObservableCollection<FusionDrive>(DriveInfo.GetDrives()
                .Where(d => d.IsReady && d.TotalSize > 0)
                .Select(d => driveFactory(d, false)));

            // The command stays disabled until at least one row is selected, so StartScan never
            // sends an empty root list.
            StartScanCommand = new RelayCommand(StartScan, _ => Drives.Any(d => d.IsSelected));
        }

        private void StartScan(object obj)
        {
            // Each root is the drive's root folder path, for example C:\ for drive C.
            var roots = Drives.Where(d => d.IsSelected).Select(d => d.Drive.RootDirectory.FullName).ToArray();
            var config = new FusionConfiguration(ScanLocation.Drive, roots, _configurationService.GetExpertConfiguration());

            _log?.Info("[CMD] Starting drive scan: " + string.Join(", ", roots));
            // No scan starts here; the scan page receives the configuration and runs the scan.
            _messageHub.Publish(new GoToViewWithConfig(View.ScanView, config));
        }
    }
}
