/*
 * Drives the reminder popup. The constructor chooses the message, using the freed space recorded
 * in the saved history when it is above zero and a generic text otherwise. The single command
 * launches the main application through its launcher path, closes the popup passed as the
 * parameter and then shuts down the current application.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using FileFusion.Helpers;
using FileFusion.View.Windows;
using System.Windows;

namespace FileFusion.ViewModel.ViewModels
{
	public partial class ReminderPopupViewModel : BaseViewModel
	{
		private readonly IAbLog _log;
		private readonly ILanguage _language;
		private readonly AppInformation _appInformation;

		public string InfoText { get; }

		public ICommand OpenFileFusionCommand { get; }

		public ReminderPopupViewModel(IAbLog log, ILanguage language, AppInformation appInformation)
		{
			_log = log;
			_language = language;
			_appInformation = appInformation;

			// A missing history or missing value counts as zero and leads to the generic text.
			var savings = HistoryHelper.LoadHistorySavings()?.FreedSpace ?? 0L;

			var hasReminders = false;

			if (savings > 0)
			{
				var infoText = language.GetTranslation("FileFusion.Reminder.SaveHistorySpace");
				var savedSpace = DataSizeStringHelper.GetStringForDataSize(savings, DataSizeStringHelper.DataSizeUnit.Bytes, language);
				// The translated text holds a format placeholder that receives the formatted size
				// string.
				InfoText = string.Format(infoText, savedSpace);

				hasReminders = true;
			}

			if (!hasReminders)
			{
				InfoText = _language.GetTranslation("FileFusion.Reminder.SaveSpace");
			}

			OpenFileFusionCommand = new RelayCommand(OpenFileFusion);
		}

        private void OpenFileFusion(object obj)
        {
            _log?.Info("[CMD] Opening FF");

            try
            {
                // Shell execution starts the launcher. A launch failure is only logged, and the
                // popup still closes and the application still shuts down.
                var startInfo = new ProcessStartInfo(ApplicationPathHelper.GetAbLauncherPath(_appInformation, true, _log))
                {
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                _log?.Error("Error while starting FileFusion from Reminder popup", ex);
            }
            
            // close popup
            if (obj is ReminderPopup window)
            {
                window.Close();
            }

            // ensure Reminder app exit 
            Application.Current.Shutdown();                    
        }
    }
}
