namespace FileFusion.Model.Mediator
{
    /// <summary>
    /// Defines all the possible tokens of the mediator.
    /// </summary>
    public enum MediatorToken
    {
        /// <summary>
        /// Token to notify the change of view
        /// </summary>
        ChangeView,
        /// <summary>
        /// Token to notify display of scan view
        /// </summary>
        ChangeToScanView,
        /// <summary>
        /// Token to notify the change of view to experts settings.
        /// </summary>
        ChangeViewToExpertSettings,
        /// <summary>
        /// Token to notify the change of view to report view
        /// </summary>
        ChangeToReportView,
        /// <summary>
        /// Token to notify the change of view to trial expired view.
        /// </summary>
        ChangeToTrialExpiredView,
        /// <summary>
        /// Token to notify the switch back to the last view before settings
        /// </summary>
        ChangeToLastView,
        /// <summary>
        /// Token to notify the hide of navigation bar
        /// </summary>
        HideNavigation,
        /// <summary>
        /// Token to notify the show of navigation bar
        /// </summary>
        ShowNavigation,
        /// <summary>
        /// Token to notify the lock of navigation bar
        /// </summary>
        LockNavigation,
        /// <summary>
        /// Token to notify the unlock of navigation bar
        /// </summary>
        UnlockNavigation,
        /// <summary>
        /// Token to store current navigation item category
        /// </summary>
        CurrentNavigationCategory,
        /// <summary>
        /// Token to notify the rotation of arrow
        /// </summary>
        RotateToggleButon,
        /// <summary>
        /// Token to notify the toggling of navigation panel
        /// </summary>
        ToggleNavigationPanel,
        /// <summary>
        /// Token to notify the change of scan source
        /// </summary>
        SetScanSource,
        /// <summary>
        /// Token to notify the change of algorithm to use in calculation.
        /// </summary>
        SetAlgorithm,
        /// <summary>
        /// Token to notify the addition of file path to black list
        /// </summary>
        AddToBlacklist,
        /// <summary>
        /// Token to notify the cancellation of scan
        /// </summary>
        ScanCancelled,
        /// <summary>
        /// Token to notify the display of sharing dialog
        /// </summary>
        ShowShareDialog,
        /// <summary>
        /// Token to notify the dismissing of sharing dialog
        /// </summary>
        HideShareDialog,
        /// <summary>
        /// Token to notify the change of share links
        /// </summary>
        SetShareInformation,
        /// <summary>
        /// Token to notify the change of speedometer slider
        /// </summary>
        UpdateSpeedScale,
        /// <summary>
        /// Token to update startui eclipse clock
        /// </summary>
        Eclipse,
        /// <summary>
        /// Token to update the sunrise view
        /// </summary>
        Sunrise,
        /// <summary>
        /// Token to notify the lock of navigation tabs and buttons
        /// </summary>
        BlockNavigation,
        /// <summary>
        /// Token to notify the unlock of navigation tabs and buttons
        /// </summary>
        UnblockNavigation,
        /// <summary>
        /// Token to notify the block of settings button
        /// </summary>
        BlockSettings,
        /// <summary>
        /// Token to notify the unblock of settings button
        /// </summary>
        UnblockSettings,
        /// <summary>
        /// Token to notify the update of breadcrumb in Drives view
        /// </summary>
        UpdateBreadcrumb,
        /// <summary>
        /// Token to notify the switch to share method selection
        /// </summary>
        SwitchShareMethod,
        /// <summary>
        /// Token to notify the switch to share method selection without prompt
        /// </summary>
        SwitchShareMethodBack,
        /// <summary>
        /// Token to notify tutorial view to open
        /// </summary>
        OpenTutorial,
        /// <summary>
        /// Token to notify tutorial view to close
        /// </summary>
        CloseTutorial,
        /// <summary>
        /// Token to notify the visibility of share and tutorial buttons to be hidden.
        /// </summary>
        SetOptimizingFlag,
        /// <summary>
        /// Token to notify the visibility of share and tutorial buttons to be shown.
        /// </summary>
        UnsetOptimizingFlag,
        /// <summary>
        /// Token to notify the visibility of shutdown dialog
        /// </summary>
        RaiseShutdownDialog,
        /// <summary>
        /// Token to notify the visibility of shutdown dialog
        /// </summary>
        CloseShutdownDialog,
        /// <summary>
        /// Token to notify all navigation buttons to be deselected
        /// </summary>
        DeselectAllNavigationItems,
        /// <summary>
        /// Token to notify the flashing of window
        /// </summary>
        FlashWindow,
        /// <summary>
        /// Token to notify the change of view to undo details.
        /// </summary>
        ChangeToUndoDetails,
        /// <summary>
        /// Token to notify the change of view to drive view.
        /// </summary>
        ChangetoDriveView,
        /// <summary>
        /// Token to notify the change to the view to connect new drives.
        /// </summary>
        ChangetoDriveConnectView,
        /// <summary>
        /// Token to notify the animation changes in the file type filter boxes.
        /// </summary>
        StartFilterWarningAnimation,
        /// <summary>
        /// Token to notify the change of view to candidates
        /// </summary>
        ChangeToCandidates,
        /// <summary>
        /// Token to notify the change of view to deduplication
        /// </summary>
        ChangeToDeduplication
    }
}
