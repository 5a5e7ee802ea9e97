using AbAutostartManager;
using AbAutostartManager.Enum;
using AbAutostartManager.Interface;
using AbAutostartManager.Model;
using AbAutostartManager.Model.TimeTriggers;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using FileFusion.Helper;
using FileFusion.Helpers;
using FileFusion.Model;
using FileFusion.Model.Mediator;
using FileFusion.ViewModel.Converter;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace FileFusion.ViewModel.ViewModels
{
    public class TrialExpertSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Befehl für den zurück Button
        /// </summary>
        public ICommand GoBackCommand { get; set; }

        /// <summary>
        /// Konstruktor des ViewModel
        /// </summary>
        public TrialExpertSettingsViewModel()
        {
            GoBackCommand = new RelayCommand(GoBack);
        }

        /// <summary>
        /// Methode für den Befehl des ZurückButton
        /// </summary>
        private void GoBack(object obj)
        {
            Mediator.Instance.NotifyColleagues(MediatorToken.ChangeToLastView);
        }
    }
    public class TrialExpiredViewModel : BaseViewModel
    {
        private string _isExpiredDescription;
        /// <summary>
        /// Wird angezeigt, wenn die Testversion abgelaufen ist
        /// </summary>
        public string IsExpiredDescription
        {
            get
            {
                return _isExpiredDescription;
            }

            set
            {
                SetProperty(ref _isExpiredDescription, value);
            }
        }

        /// <summary>
        /// Konstruktor des ViewModel
        /// </summary>
        public TrialExpiredViewModel()
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            long totalSpaceAmount = 0;
            foreach (DriveInfo d in allDrives)
            {
                // Only fixed and removable NTFS drives count; network, optical and other formats
                // are left out of the total.
                if (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)
                {
                    // DriveFormat can only be read on a ready drive, so this check must come
                    // before the format test.
                    if (d.IsReady == true)
                    {
                        if (d.DriveFormat == "NTFS")
                        {
                            // Adds the used space, for example a 500 GB drive with 120 GB free
                            // adds 380 GB.
                            totalSpaceAmount = totalSpaceAmount + (d.TotalSize - d.TotalFreeSpace);
                        }
                    }
                }
            }
            VersionRestrictionHelper versionRestrictionHelper = new VersionRestrictionHelper();
            VersionRestriction versionRestriction = versionRestrictionHelper.getVersionRestriction();
            if (versionRestriction != null)
            {
                // Subtracts the savings already achieved; without a version restriction the full
                // used space is shown.
                totalSpaceAmount = totalSpaceAmount - versionRestriction.CumulatedSavings;
            }
            string convertedByte = DataSizeStringHelper.GetStringForDataSize(totalSpaceAmount, culture: CultureInfo.CurrentCulture);
            // The resource text needs a {0} placeholder for the formatted size, and the key must
            // exist or FindResource throws.
            IsExpiredDescription = string.Format((string)Application.Current.FindResource("FileFusion.Trial.ExpiredView.UpgradeNow"), convertedByte);
        }
    }
#if OLD_REMINDER_SETTINGS // an older repeat of ReminderSettingsViewModel.cs, which the program uses
    /// <summary>
    /// Turns the scheduled reminder task on or off.
    /// </summary>
    public class ReminderSettingsViewModel : BaseViewModel
    {
        private bool _isReminder;

        public bool IsReminder
        {
            get
            {
                return _isReminder;
            }

            set
            {
                SetProperty(ref _isReminder, value);
            }
        }

        /// <summary>
        /// Befehl für den Merker Button
        /// </summary>
        public ICommand SetReminderCommand { get; set; }

        /// <summary>
        /// Konstruktor des ViewModel
        /// </summary>
        public ReminderSettingsViewModel()
        {
            SetReminderCommand = new RelayCommand(SetReminder);
            // The initial state is read from the task scheduler, not stored by this view model.
            if(GetTaskSchedulerEntry().IsAutostartEnabled)
            {
                IsReminder = true;
            }
            else
            {
                IsReminder = false;
            }
        }

        /// <summary>
        /// Erstellt einen neuen Merker oder löscht den bestehenden, wenn bereits ein Merker vorhanden ist
        /// </summary>
        /// <param name="para">Befehlsparameter</param>
        private void SetReminder(object para)
        {
            AutostartTaskSchedulerEntry entry = GetTaskSchedulerEntry();
            // Toggles on the scheduler's real state rather than IsReminder, so a task changed
            // outside the tool is still handled correctly.
            if(entry.IsAutostartEnabled)
            {
                entry.DeleteEntry();
                IsReminder = false;
            }
            else
            {
                entry.CreateEntry();
                IsReminder = true;
            }
        }

        /// <summary>
        /// Liefert einen Merker
        /// </summary>
        private AutostartTaskSchedulerEntry GetTaskSchedulerEntry()
        {
            // A fresh entry starting now is built on every call; creating and deleting both go
            // through it.
            DailyTimeTrigger timeTrigger = new DailyTimeTrigger(DateTime.Now, 28, true);
            // The scheduled task starts the executable with "-remind -silent".
            return AutostartEntryFactory.GetAutostartTaskSchedulerEntry(AbDefault.AbstractApplication.AppInformation, "FileFusion", Path.Combine(ApplicationPathHelper.GetApplicationPath(), "FileFusion.exe"), "-remind -silent", null, (string)Application.Current.Resources["FileFusion.TaskSchedulerDescription"], StartTrigger.OnEvent, false, true, null, timeTrigger);
        }
    }
#endif
}
