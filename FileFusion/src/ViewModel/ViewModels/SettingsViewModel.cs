/*
 * Backs the settings screen. The auto-scan option and the notification and undo-dialog flags read
 * from and write to the shared AppSettings, and each change is saved and announced on the message
 * hub. Changes announced elsewhere arrive on the same hub and pass through the same setters, while
 * announcements flagged as made here are ignored. Opening the auto-scan page while ShowProBadge is
 * set, or the advanced page while IsWebsite is set, requests a buy screen instead.
 * IsAutoScanActive starts from the auto-scan view model and then follows hub messages.
 */
#region using

using System.Windows.Input;
using System.IO;
using System.Collections.Generic;
using System;
using AbCommons.Commands;
using AbCommons.Models;
using AbLanguage;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using AbCommons.Helper;
using AbDefault.ViewModel.ViewModels.Settings;
using FusionGlobal.Enums;
using FileFusion.Model;
using Easy.MessageHub;
using FileFusion.Model.Messages;
using FileFusion.Model.Enum;
using FusionMonitoring.Services;

#endregion       // Using

namespace FileFusion.ViewModel.ViewModels
{
	public partial class SettingsViewModel : SettingsViewModelBase
	{
		private readonly IMessageHub _messageHub;
		private readonly AppInformation _appInformation;
		private readonly AppSettings _appSettings;
		private readonly MainViewModel _mainViewModel;
		private readonly MonitoringBlacklistManagerService _monitoringBlacklistManagerService;
		private bool _isAutoScanActive;
		private string _selectedSettingView;

		public bool IsAutoScanActive
		{
			get => _isAutoScanActive;
			set => SetProperty(ref _isAutoScanActive, value);
		}

		public string SelectedSettingView
		{
			get => _selectedSettingView;
			set => SetProperty(ref _selectedSettingView, value);
		}

		public bool ShowAutoScanUndoDialog
		{
			get => _appSettings.ShowAutoScanUndoDialog;
			set
			{
				// The guard keeps an unchanged value from being saved and announced again; a
				// refresh carrying the current value stops here.
				if (_appSettings.ShowAutoScanUndoDialog == value)
				{
					return;
				}
				_appSettings.ShowAutoScanUndoDialog = value;
				ChangeSetting(nameof(ShowAutoScanUndoDialog), value.ToString());
				InvokePropertyChanged(nameof(ShowAutoScanUndoDialog));
			}
		}

		public bool ShowNotifications
		{
			get => _appSettings.ShowNotifications;
			set
			{
				if (_appSettings.ShowNotifications == value)
				{
					return;
				}
				_appSettings.ShowNotifications = value;
				ChangeSetting(nameof(ShowNotifications), value.ToString());
				InvokePropertyChanged(nameof(ShowNotifications));
			}
		}

		public AutoScanOption SelectedAutoScanOption
		{
			get => _appSettings.AutoScanOption;
			set
			{
				if (_appSettings.AutoScanOption == value)
				{
					return;
				}
				_appSettings.AutoScanOption = value;
				// The key is the enum type's name, "AutoScanOption", which is the name
				// RefreshSettings matches, not the property's name.
				ChangeSetting(nameof(AutoScanOption), value.ToString());
				InvokePropertyChanged(nameof(SelectedAutoScanOption));
			}
		}

		public ICommand OpenAutoScanCommand { get; }

		public ICommand ResetAutoScanBlacklistCommand { get; }

		public ICommand SetSettingsViewCommand { get; }

		public SettingsViewModel(IMessageHub messageHub, AppInformation appInformation, AppSettings appSettings, IAbLog log, ILanguage language, MainViewModel mainViewModel, MonitoringBlacklistManagerService monitoringBlacklistManagerService, AutoScanViewModel autoScanViewModel)
			: base(appInformation, appSettings, log, language as Language, AbRegistration.AbRegistrationFacade.GetUserEmail())
		{
			_messageHub = messageHub;
			_appInformation = appInformation;
			_appSettings = appSettings;
			_mainViewModel = mainViewModel;
			_monitoringBlacklistManagerService = monitoringBlacklistManagerService;

			OpenAutoScanCommand = new RelayCommand(OpenAutoScan);
			SetSettingsViewCommand = new RelayCommandGeneric<SettingItem>(SetSettingsView);
			// The field starts null, so the page defaults to General.
			SelectedSettingView ??= SettingItem.General.ToString();
			ResetAutoScanBlacklistCommand = new RelayCommand(ResetAutoScanBlacklist);

			SetAdditionalLogfiles();
			SubscribeToMessages();
			// A start before this instance existed has already been announced.
			SetIsAutoScanActive(autoScanViewModel.IsAutoScanRunning);
		}

		private void SubscribeToMessages()
		{
			_messageHub.Subscribe<GoToSettingsViewItem>((msg) =>
			{
				SetSettingsView(msg.SettingItem);
			});

			_messageHub.Subscribe<IsAutoScanRunningChanged>((msg) =>
			{
				SetIsAutoScanActive(msg.IsAutoScanRunning);
			});

			_messageHub.Subscribe<AppSettingsChanged>((msg) =>
			{
				// Messages this view published carry the flag set, so skipping them stops a
				// save-and-publish loop through RefreshSettings.
				if (!msg.ChangedBySettingsView)
				{
					RefreshSettings(msg.PropertyName, msg.PropertyValue);
				}
			});
		}

		private void ResetAutoScanBlacklist(object obj)
		{
			_monitoringBlacklistManagerService.ResetBlacklist();
		}

		/// <summary>
		/// Applies an external change by assigning the property, so the setter saves it once more
		/// and republishes it flagged as coming from this view; unknown names are ignored.
		/// </summary>
		private void RefreshSettings(string propertyName, string propertyValue)
		{
			switch (propertyName)
			{
				case nameof(ShowAutoScanUndoDialog):
					// Convert.ToBoolean accepts "True" and "False" in any case and returns false
					// for null; other text throws FormatException.
					ShowAutoScanUndoDialog = Convert.ToBoolean(propertyValue);
					break;
				case nameof(ShowNotifications):
					ShowNotifications = Convert.ToBoolean(propertyValue);
					break;
				case nameof(AutoScanOption):
					// Case-sensitive parse; a name not defined in AutoScanOption throws
					// ArgumentException.
					SelectedAutoScanOption = (AutoScanOption)Enum.Parse(typeof(AutoScanOption), propertyValue, false);
					break;
				default:
					break;
			}
		}

		private void ChangeSetting(string propertyName, string value)
		{
			// Saves the whole AppSettings, not just this property, then publishes with the flag
			// set to true.
			Logger?.Debug($@"Saving new value for {propertyName}: {value}");
			_appSettings.Save();

			_messageHub.Publish(new AppSettingsChanged(propertyName, value, true));
		}

		private void SetAdditionalLogfiles()
		{
			// Clearing first keeps a repeated call from listing the same files twice.
			AdditionalLogFiles.Clear();
			string scansFolderPath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation), "Scans");
			if (!Directory.Exists(scansFolderPath))
			{
				Directory.CreateDirectory(scansFolderPath);
			}
			// Only .log files directly in the Scans folder are added; subfolders are not searched.
			AdditionalLogFiles.AddRange(Directory.GetFiles(scansFolderPath, "*.log"));
		}

		private void SetSettingsView(SettingItem selectedItem)
		{
			// Either case requests the buy screen and leaves the current page unchanged, for
			// example AutoScan while ShowProBadge is true.
			if ((selectedItem == SettingItem.AutoScan && _mainViewModel.ShowProBadge) ||
				(selectedItem == SettingItem.Advanced && _mainViewModel.IsWebsite))
			{
				_messageHub.Publish(new ShowBuyScreen());
				return;
			}
			SelectedSettingView = selectedItem.ToString();
		}

		private void OpenAutoScan(object obj)
		{
			_messageHub.Publish(new GoToView(FileFusion.Model.Enum.View.AutoScan));
		}

		private void SetIsAutoScanActive(bool isAutoScanRunning)
		{
			IsAutoScanActive = isAutoScanRunning;
		}
	}
}
