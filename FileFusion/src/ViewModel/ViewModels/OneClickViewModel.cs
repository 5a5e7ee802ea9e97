/*
 * Starts a one-click scan or sends the user to expert settings by posting mediator tokens that
 * other view models act on. Both commands hide the navigation before changing the view. A scan
 * request carries a FusionConfiguration: a given one is reused with freshly loaded expert
 * settings, otherwise a whole-system configuration is built on the first click and kept for later
 * clicks. Before the scan view is requested, the version restriction is checked, and an expired
 * restriction sends the user to the trial-expired view instead.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using FileFusion.Model.Enum;
using FileFusion.Model.Mediator;
using FusionGlobal.Enums;
using FusionGlobal.Models;
using FusionGlobal.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using FusionGlobal.Helper;

namespace FileFusion.ViewModel.ViewModels
{
    public class OneClickViewModel:BaseViewModel
    {
        #region [Fields]
        /// <summary>
        /// Contains the configuration to control the backup process
        /// </summary>
        FusionConfiguration fConfig;
        /// <summary>
        /// Process-wide mediator instance; every navigation change in this class goes through it.
        /// </summary>
        private IMediator mediator;
        private ExpertConfiguration userConfig;
        #endregion

        #region [Commands]
        /// <summary>
        /// Command to start the scanning process for specific folders
        /// </summary>
        public ICommand StartOneClickCommand { get; set; }
        public ICommand ExpertSettingsCommand { get; set; }
        #endregion

        #region [Constructor Logic]
        /// <summary>
        /// Leaves the configuration null, so the first click builds a whole-system one.
        /// </summary>
        public OneClickViewModel() : base()
        {
            Init();
        }

        public OneClickViewModel(FusionConfiguration config): base()
        {
            fConfig = config;
            Init();
        }



        /// <summary>
        /// Does the logic for the constructor itself
        /// </summary>
        private void Init()
        {
            mediator = Mediator.Instance;
            StartOneClickCommand = new RelayCommand(InitiateOneClick);
            ExpertSettingsCommand = new RelayCommand(GotoExpertSettings);
            // Expert settings are read once here; InitiateOneClick loads them again for the scan
            // request.
            userConfig = ExpertConfigHelper.LoadExpertConfiguration(AbstractApplication.AppInformation, AbstractApplication.Log);
        }

        private void GotoExpertSettings(object obj)
        {
            mediator.NotifyColleagues(MediatorToken.HideNavigation);
            mediator.NotifyColleagues(MediatorToken.ChangeView, 
                Model.Enum.View.TrialExpertSettings);
        }
        #endregion

        #region [Command Logic]
        private void InitiateOneClick(object obj)
        {
            if(fConfig == null)
            {
                var config = ExpertConfigHelper.LoadExpertConfiguration(AbstractApplication.AppInformation, AbstractApplication.Log);
                // The second argument is null here; only the scan location and the freshly loaded
                // expert settings are supplied.
                fConfig = new FusionConfiguration(ScanLocation.WholeSystem, null, config);
            }
            else
            {
                // Reloads the expert settings on each click, so edits saved since the previous
                // click are picked up.
                fConfig.UserConfig = ExpertConfigHelper.LoadExpertConfiguration(AbstractApplication.AppInformation, AbstractApplication.Log);
            }

            //restriction file for trial
            AbstractApplication.Log.Info("Restriction: Website -> go to TrialExpertSettingsView");

            
            Helper.VersionRestrictionHelper versionRestrictionHelper = new Helper.VersionRestrictionHelper();
            Model.VersionRestriction versionRestriction = versionRestrictionHelper.getVersionRestriction();
          
            
            // demo version && trial was already started once
            if (versionRestriction != null && versionRestriction.IsExpired)
            {
                AbstractApplication.Log.Info("Trial version is expired");
                mediator.NotifyColleagues(MediatorToken.HideNavigation);
                mediator.NotifyColleagues(MediatorToken.ChangeView, Model.Enum.View.TrialExpired);
            }
            else
            {
                // Also reached when no restriction is found (null), so a missing restriction lets
                // the scan start.
                AbstractApplication.Log.Info("This is a trial version, but free quota not yet used up");
                mediator.NotifyColleagues(MediatorToken.HideNavigation);
                // Passes the configuration object itself, so the scan view receives the same
                // instance this view model keeps.
                mediator.NotifyColleagues(MediatorToken.ChangeToScanView, fConfig);
            }
            
        }
        #endregion

    }
}
