/*
 * Keeps a saved reminder setting in step with a scheduler auto-start entry. The constructor reads
 * the entry's current state into the setting, and the command toggles the entry, deleting it if
 * present and creating it otherwise, then records the new state. All changes to the setting go
 * through one property, which saves and notifies only when the value differs.
 */
using AbCommons.Commands;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using FileFusion.Helpers;
using FileFusion.Model;
using System.Windows.Input;

namespace FileFusion.ViewModel.ViewModels
{
    public class ReminderSettingsViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly ILanguage _language;
        private readonly AppInformation _appInformation;
        private readonly AppSettings _appSettings;

        public bool IsReminderEnabled
        {
            get => _appSettings.ShowReminderNotification;
            // Private, so only the constructor and the command change it; setting an unchanged
            // value skips both the save and the change notification.
            private set
            {
                if (_appSettings.ShowReminderNotification != value)
                {
                    _appSettings.ShowReminderNotification = value;
                    _appSettings.Save();
                    InvokePropertyChanged(nameof(IsReminderEnabled));
                }
            }
        }

        public ICommand SetReminderCommand { get; }

        public ReminderSettingsViewModel(
            IAbLog log,
            ILanguage language,
            AppInformation appInformation,
            AppSettings appSettings)
        {
            _log = log;
            _language = language;
            _appInformation = appInformation;
            _appSettings = appSettings;

            SetReminderCommand = new RelayCommand(SetReminder);
            // The setting follows the scheduler entry, which the toggle also goes by, so the
            // checkbox shows the real task (none exists on a first start).
            IsReminderEnabled = TaskSchedulerHelper.GetTaskSchedulerEntry(_appInformation, _language).IsAutostartEnabled;
        }

        /// <summary>
        /// Queries the entry fresh on each run instead of trusting IsReminderEnabled, so the toggle
        /// acts on the scheduler's real state; the parameter is ignored.
        /// </summary>
        private void SetReminder(object para)
        {
            var taskSchedulerEntry = TaskSchedulerHelper.GetTaskSchedulerEntry(_appInformation, _language);

            if (taskSchedulerEntry.IsAutostartEnabled)
            {
                _log?.Info($"[CMD] Removing auto-start entry...");
                taskSchedulerEntry.DeleteEntry();
                // Set only after DeleteEntry returns, so an exception there leaves the flag
                // unchanged.
                IsReminderEnabled = false;
            }
            else
            {
                _log?.Info($"[CMD] Creating auto-start entry...");
                taskSchedulerEntry.CreateEntry();
                IsReminderEnabled = true;
            }
        }
    }
}
