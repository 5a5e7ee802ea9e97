/*
 * Connects mediator tokens to navigation in the main view model. Each handler checks the payload's
 * exact runtime type, raises ViewChanged with the target view and that payload or null, and
 * usually copies ActualView into LastView first so that ChangeToLastView can return to it. Several
 * handlers then send UpdateBreadcrumb for the new view. The Eclipse and Sunrise tokens only show
 * and hide an overlay through EclipseWindowVisibility. RegisterMediatorHandlers must run before
 * any of these tokens is sent, because unregistered tokens reach no handler here.
 */
using System;
using AbCommons.Commands;
using AbCommons.ViewModels;
using FileFusion.Model.Enum;
using FileFusion.Model.Mediator;
using FusionGlobal.Models;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    public partial class MainViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Mediator.Instance is the shared mediator, so tokens sent from any page reach the
        /// handlers registered below.
        /// </summary>
        private readonly IMediator mediator = Mediator.Instance;
        private View _actualView;
        /// <summary>
        /// The overlay starts collapsed. The Eclipse token shows it and the Sunrise token hides it
        /// again.
        /// </summary>
        private System.Windows.Visibility _eclipseWindowVisibility = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// This file only ever sets this value to Collapsed, both at registration and after
        /// approval.
        /// </summary>
        private System.Windows.Visibility _expiredDialogVisibility;
        private View _previousView;

        public System.Windows.Visibility EclipseWindowVisibility
        {
            get => _eclipseWindowVisibility;
            set => SetProperty(ref _eclipseWindowVisibility, value);
        }

        public System.Windows.Visibility ExpiredDialogVisibility
        {
            get => _expiredDialogVisibility;
            set => SetProperty(ref _expiredDialogVisibility, value);
        }

        /// <summary>
        ///     Stores the last used view. Used to toggle between view and temporary (Settings, Undo) views.
        /// </summary>
        public View LastView
        {
            get => _previousView;
            set => SetProperty(ref _previousView, value);
        }

        public System.Windows.Input.ICommand ApproveExpirationCommand { get; set; }

        /// <summary>
        /// Listeners receive the target view together with a payload: a configuration, analytics
        /// object, reversion container or null, depending on the handler.
        /// </summary>
        public event ViewChanged ViewChanged;

        /// <summary>
        ///     Describes the current active view.
        /// </summary>
        public View ActualView
        {
            get => _actualView;
            private set => SetProperty(ref _actualView, value);
        }
        #endregion

        /// <summary>
        /// Called by the constructor, so the old pages keep navigating through the mediator.
        /// </summary>
        private void RegisterMediatorHandlers()
        {
            // Each Register pairs a token with a handler, so a later NotifyColleagues with that
            // token calls the handler with the sent argument.
            mediator.Register(MediatorToken.ChangeView, ChangeView);
            mediator.Register(MediatorToken.ChangeToScanView, ChangeToScanViewWithSource);
            mediator.Register(MediatorToken.ChangeToUndoDetails, ChangeToUndoDetails);
            mediator.Register(MediatorToken.ChangeViewToExpertSettings, ChangeToExpertSettingsViewWithSource);
            mediator.Register(MediatorToken.ChangeToReportView, ChangeToReportView);
            mediator.Register(MediatorToken.ChangetoDriveView, ChangeToDriveView);
            mediator.Register(MediatorToken.ChangeToCandidates, ChangeToCandidates);
            mediator.Register(MediatorToken.ChangetoDriveConnectView, ChangeToDriveConnectView);
            mediator.Register(MediatorToken.ChangeToLastView, ChangeToLastView);
            mediator.Register(MediatorToken.ChangeToTrialExpiredView, ChangeToTrialView);
            mediator.Register(MediatorToken.ChangeToDeduplication, ChangeToDeduplicationView);
            mediator.Register(MediatorToken.Eclipse, EclipseWindow);
            mediator.Register(MediatorToken.Sunrise, SunriseWindow);
            // Both commands are created here rather than at declaration, so they stay null until
            // this method has run.
            ToggleNavigationPanelCommand = new RelayCommand(ToggleNavigationPanel);
            ApproveExpirationCommand = new RelayCommand(ApproveExpiration);
            ExpiredDialogVisibility = System.Windows.Visibility.Collapsed;
        }

        private void ApproveExpiration(object obj)
        {
            // Sending Sunrise also reaches SunriseWindow in this class, which collapses the
            // overlay before the dialog is hidden.
            mediator.NotifyColleagues(MediatorToken.Sunrise);
            ExpiredDialogVisibility = System.Windows.Visibility.Collapsed;
        }

        private void EclipseWindow(object obj)
        {
            EclipseWindowVisibility = System.Windows.Visibility.Visible;
        }

        private void SunriseWindow(object obj)
        {
            EclipseWindowVisibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        ///     Change to the Scan view with the selected source object (Folder or Drive),
        ///     and store the current active view in the LastView property.
        /// </summary>
        /// <param name="config"></param>
        private void ChangeToScanViewWithSource(object config)
        {
            LastView = ActualView;
            // The check uses exact type equality, so a subclass or any other payload opens no
            // view, yet LastView has already been overwritten above.
            if (config.GetType() == typeof(FusionConfiguration)) ViewChanged?.Invoke(View.ScanView, (FusionConfiguration)config);
        }

        private void ChangeToDriveView(object config)
        {
            LastView = ActualView;
            // A null payload still opens the drives view, just without a configuration.
            if (config == null)
            {
                ViewChanged?.Invoke(View.Drives, null);
                return;
            }

            if (config.GetType() == typeof(FusionConfiguration)) ViewChanged?.Invoke(View.Drives, (FusionConfiguration)config);
        }

        private void ChangeToDriveConnectView(object config)
        {
            LastView = ActualView;
            if (config == null)
            {
                ViewChanged?.Invoke(View.ConnectDriveView, null);
                return;
            }

            if (config.GetType() == typeof(FusionConfiguration)) ViewChanged?.Invoke(View.ConnectDriveView, (FusionConfiguration)config);
        }

        /// <summary>
        ///     Change to the Undo details view with the selected reversion container.
        ///     Store the current active view in the LastView property
        /// </summary>
        /// <param name="container">
        ///     Expects FusionReversion.Models.ReversionContainer.
        /// </param>
        private void ChangeToUndoDetails(object container)
        {
            LastView = ActualView;
            if (container.GetType() == typeof(FusionReversion.Models.ReversionContainer)) ViewChanged?.Invoke(View.UndoDetails, (FusionReversion.Models.ReversionContainer)container);
        }

        private void ChangeToCandidates(object analytics)
        {
            LastView = ActualView;
            if (analytics.GetType() == typeof(ScanAnalytics)) ViewChanged?.Invoke(View.Candidates, (ScanAnalytics)analytics);
        }

        private void ChangeToDeduplicationView(object analytics)
        {
            LastView = ActualView;
            if (analytics.GetType() == typeof(ScanAnalytics)) ViewChanged?.Invoke(View.Deduplication, (ScanAnalytics)analytics);
        }

        private void ChangeToReportView(object analytics)
        {
            // Unlike most handlers, this one leaves LastView unchanged. Any payload that is not
            // exactly FusionAnalytics still opens the report, with null.
            if (analytics.GetType() == typeof(FusionAnalytics)) ViewChanged?.Invoke(View.Report, (FusionAnalytics)analytics);
            else ViewChanged?.Invoke(View.Report, null);

            // The breadcrumb update is sent only after listeners have handled ViewChanged.
            mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, View.Report);
        }

        /// <summary>
        ///     Change to the selected Expert Settings view.
        ///     Store the current active view in the LastView property
        /// </summary>
        /// <param name="source">Expects FusionGlobal.Models.FusionConfiguration.</param>
        private void ChangeToExpertSettingsViewWithSource(object source)
        {
            LastView = ActualView;
            // LastView is set even when the payload is rejected and no navigation happens.
            if (source == null || source.GetType() != typeof(FusionConfiguration)) return;
            // The source is passed on as an object, not cast to FusionConfiguration.
            ViewChanged?.Invoke(View.ExpertSettings, source);
            mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, View.ExpertSettings);
        }

        private void ChangeToTrialView(object analytics)
        {
            // As with the report, the trial view opens in every case: with the Analytics payload
            // when it matches exactly, otherwise with null.
            if (analytics.GetType() == typeof(Analytics)) ViewChanged?.Invoke(View.TrialExpired, (Analytics)analytics);
            else ViewChanged?.Invoke(View.TrialExpired, null);

            mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, View.TrialExpired);
        }

        private void ToggleNavigationPanel(object obj)
        {
            mediator.NotifyColleagues(MediatorToken.ToggleNavigationPanel);
        }

        /// <summary>
        ///     A simple view change without any further processing.
        ///     Store the current active view in the LastView property
        /// </summary>
        /// <param name="view">Expects FileFusion.Model.Enum.View. Argument validity is not checked.</param>
        private void ChangeView(object view)
        {
            LastView = ActualView;
            // Of the handlers in this file, only this one assigns ActualView; the others copy it
            // into LastView without changing it.
            ActualView = (View)view;
            if (view != null && view.GetType() == typeof(View)) ViewChanged?.Invoke((View)view, null);

            // The breadcrumb receives the raw argument, not the cast View.
            mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, view);
        }

        private void ChangeToLastView(object obj)
        {
            // Returning to the last view leaves both LastView and ActualView untouched. The
            // argument is passed on as the configuration for that view.
            if (LastView.GetType() == typeof(View))
            {
                ViewChanged?.Invoke(LastView, (FusionConfiguration)obj);
                mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, LastView);
            }
        }
    }
}
