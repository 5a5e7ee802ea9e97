using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using FileFusion.Model.Mediator;
using FusionGlobal.Models;
using FusionReversion;
using FusionReversion.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace FileFusion.ViewModel.ViewModels
{
    /// <summary>
    /// Lists undo backups, restores a chosen one, and deletes one only after a confirmation dialog.
    /// </summary>
    public class UndoViewModel : BaseViewModel
    {
        #region [Fields]
        /// <summary>
        /// Manager that reverts the deletion of files. Required reversion files have to be specified.
        /// </summary>
        private readonly ReversionManager reversionManager;
        private ObservableCollection<ReversionContainer> _backups;
        private ReversionContainer deletionCandidate;
        private readonly IMediator mediator;
        private bool _isUndoListValid;
        private Visibility _dialogVisibility;

        #endregion

        #region [Properties]

        /// <summary>
        /// Shows or hides the undo deletion dialog
        /// </summary>

        public Visibility DialogVisibility
        {
            get { return _dialogVisibility; }
            set { SetProperty(ref _dialogVisibility, value); }
        }
        /// <summary>
        /// True, if undo backups are available on the system. False, if not.
        /// </summary>
        public bool IsUndoListValid
        {
            get { return _isUndoListValid; }
            set { SetProperty(ref _isUndoListValid, value); }
        }

        /// <summary>
        /// Contains all undo backups
        /// </summary>
        public ObservableCollection<ReversionContainer> Backups
        {
            get { return _backups; }
            set { SetProperty(ref _backups, value); }
        }

        #endregion


        #region [Commands]
        public ICommand RemoveCommand { get; set; }
        public ICommand UndoCommand { get; set; }
        public ICommand DeleteUndoCommand { get; set; }
        public ICommand CancelUndoDeletionCommand { get; set; }
        public ICommand ShowDetailsCommand { get; set; }

        #endregion

        #region [Constructor Logic]
        /// <summary>
        /// Creates the view and loads the undo files
        /// </summary>
        public UndoViewModel()
        {
            mediator = Mediator.Instance;
            DialogVisibility = Visibility.Collapsed;
            reversionManager = new ReversionManager(AbstractApplication.AppInformation, AbstractApplication.Log);
            // A failed restore ends the container's undo state; the run stays not restored.
            reversionManager.Failed += (error, message) => SelectedContainer.IsUndoing = false;
            try
            {
                var tmpBackups = reversionManager.LoadBackups();
                if (tmpBackups != null)
                {
                   // Sorted by Date descending, so the newest backup is listed first.
                   Backups = new ObservableCollection<ReversionContainer>(tmpBackups.OrderByDescending(x => x.Date));
                }
                else
                {
                    Backups = new ObservableCollection<ReversionContainer>();
                }

            }
            catch (Exception ex)
            {
                // On any failure the list stays empty, which leaves IsUndoListValid false.
                AbstractApplication.Log.Warn("Backups cannot be retrieved, thus cannot be displayed");
                AbstractApplication.Log.Error(ex.Message);
                Backups = new ObservableCollection<ReversionContainer>();
            }
            // IsUndoListValid is true exactly when at least one backup is listed.
            // ContinueUndoDeletion recomputes it after each removal.
            if (Backups.Count > 0)
            {
                IsUndoListValid = true;
            }
            else
            {
                IsUndoListValid = false;
            }

            RemoveCommand = new RelayCommand(RemoveReversionItem);
            // One restore at a time: the worker throws when it is started while busy.
            UndoCommand = new RelayCommand(UndoChanges, _ => !reversionManager.IsActive);
            DeleteUndoCommand = new RelayCommand(ContinueUndoDeletion);
            CancelUndoDeletionCommand = new RelayCommand(CancelUndoDeletion);
            ShowDetailsCommand = new RelayCommand(OpenDetails);
        }



        private void OpenDetails(object obj)
        {
            mediator.NotifyColleagues(MediatorToken.ChangeToUndoDetails, (ReversionContainer)obj);
        }

        /// <summary>
        /// Sunrise pairs with the Eclipse sent when the confirmation dialog opened. Clearing the
        /// candidate discards the pending deletion.
        /// </summary>
        private void CancelUndoDeletion(object obj)
        {
            DialogVisibility = Visibility.Collapsed;
            mediator.NotifyColleagues(MediatorToken.Sunrise);
            mediator.NotifyColleagues(MediatorToken.ShowNavigation);
            deletionCandidate = null;
        }

        #endregion

        #region [Internal Logic]
        /// <summary>
        /// Gets selected item
        /// </summary>
        public ReversionContainer SelectedContainer { get; set; }

        /// <summary>
        /// Undoes the changes by restoring the selected backup.
        /// </summary>
        /// <param name="obj"></param>
       private void UndoChanges(object obj)
        {
            
            // The progress and finished callbacks update SelectedContainer, so it is set before
            // the restore starts.
            SelectedContainer = (ReversionContainer)obj;
            // The callbacks are assigned on every restore and replace those of any earlier one.
            reversionManager.ForwardUpdateEvent = ReversionUpdate;
            reversionManager.ForwardFinishedEvent = ReversionFinished;
            reversionManager.RestoreBackup((ReversionContainer)obj);
        }

        

        /// <summary>
        /// Runs on confirmation. The entry leaves the visible list first, and then its backup is
        /// removed through the manager.
        /// </summary>
        private void ContinueUndoDeletion(object obj)
        {

            // Remove reversion entry from ui element
            Backups.Remove(deletionCandidate);
            reversionManager.RemoveBackup(deletionCandidate);

            if (Backups.Count > 0)
            {
                IsUndoListValid = true;
            }
            else
            {
                IsUndoListValid = false;
            }

            deletionCandidate = null;
            DialogVisibility = Visibility.Collapsed;
            mediator.NotifyColleagues(MediatorToken.Sunrise);
            mediator.NotifyColleagues(MediatorToken.ShowNavigation);
        }

        /// <summary>
        /// This method is invoked when the whole process has finished. 
        /// </summary>
        private void ReversionFinished()
        {
            // Marks the container finished at 100 percent and not undoing. The restored state is
            // then stored through UpdateBackup.
            SelectedContainer.ReversionProgress = 100;
            SelectedContainer.IsUndoing = false;
            SelectedContainer.IsRestored = true;
            this.reversionManager.UpdateBackup(SelectedContainer, null);
        }

        /// <summary>
        /// Update method which is invoked by the reversion process. Used to give the user visual feedback
        /// </summary>
        /// <param name="progress"></param>
        private void ReversionUpdate(int progress)
        {
            // Progress is written straight to the selected container. Its range is whatever the
            // reversion process reports.
            SelectedContainer.ReversionProgress = progress;
        }


        #endregion

        

        #region [Command Logic]

        /// <summary>
        /// First step of deleting. It only records the candidate, dims the screen and opens the
        /// confirmation dialog, and nothing is removed until DeleteUndoCommand runs.
        /// </summary>
        private void RemoveReversionItem(object obj)
        {
            
            deletionCandidate = (ReversionContainer)obj;
            mediator.NotifyColleagues(MediatorToken.Eclipse);
            DialogVisibility = Visibility.Visible;
            mediator.NotifyColleagues(MediatorToken.HideNavigation);

        }

        #endregion
    }
}
