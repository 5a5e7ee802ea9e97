/*
 * Keeps a bound list of folders the user picks and turns the selected ones into a folder scan.
 * AddFolder opens a folder dialog and appends the chosen path unless the list already holds it,
 * RemoveFolder drops the row passed as the command parameter, and StartScan builds a
 * FusionConfiguration from the selected paths plus the expert settings from the configuration
 * service. The scan is not run here: the configuration travels through the message hub with a
 * request to show the scan view.
 */
using System;
using System.Collections.ObjectModel;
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
using Ookii.Dialogs.Wpf;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    ///     FolderSelectionViewModel: folders picked by the user as FusionFolder rows; starts a scan
    ///     of the selected ones.
    /// </summary>
    public class FolderSelectionViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;
        private readonly IConfigurationService _configurationService;

        public ObservableCollection<FusionFolder> Folders { get; } = new ObservableCollection<FusionFolder>();

        public ICommand AddFolderCommand { get; }

        public ICommand RemoveFolderCommand { get; }

        public ICommand StartScanCommand { get; }

        public FolderSelectionViewModel(IAbLog log,
                                        IMessageHub messageHub,
                                        IConfigurationService configurationService)
        {
            _log = log;
            _messageHub = messageHub;
            _configurationService = configurationService;

            AddFolderCommand = new RelayCommand(AddFolder);
            // The command is enabled only when its parameter is a FusionFolder, which is what lets
            // RemoveFolder cast the parameter without a check.
            RemoveFolderCommand = new RelayCommand(RemoveFolder, obj => obj is FusionFolder);
            // The predicate reads Folders each time it is queried, so the command turns on as soon
            // as any row is selected. With no folders, or none selected, it stays disabled.
            StartScanCommand = new RelayCommand(StartScan, _ => Folders.Any(f => f.IsSelected));
        }

        private void AddFolder(object obj)
        {
            var dialog = new VistaFolderBrowserDialog();

            // ShowDialog returns a nullable bool. Cancelling or closing the dialog gives false or
            // null, and both leave the list unchanged.
            if (dialog.ShowDialog() != true) return;

            // A folder already in the list is not added a second time.
            if (Folders.Any(f => string.Equals(f.Path, dialog.SelectedPath, StringComparison.OrdinalIgnoreCase))) return;

            // Because the check above ignores letter case, "C:\Photos" and "c:\photos" count as
            // the same folder and only the first one is kept.
            Folders.Add(new FusionFolder(dialog.SelectedPath, true));
        }

        private void RemoveFolder(object obj)
        {
            Folders.Remove((FusionFolder)obj);
        }

        private void StartScan(object obj)
        {
            // ToArray copies the selected paths when the scan starts, so rows added, removed or
            // deselected afterwards do not change the configuration that is sent.
            var paths = Folders.Where(f => f.IsSelected).Select(f => f.Path).ToArray();
            var config = new FusionConfiguration(ScanLocation.Folder, paths, _configurationService.GetExpertConfiguration());

            _log?.Info("[CMD] Starting folder scan: " + string.Join(", ", paths));
            // The scan view receives the configuration with this navigation message and is not
            // called directly.
            _messageHub.Publish(new GoToViewWithConfig(View.ScanView, config));
        }
    }
}
