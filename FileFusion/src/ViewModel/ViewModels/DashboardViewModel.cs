/*
 * Drives the dashboard screen by holding savings statistics read from history and starting a
 * one-click scan. The constructor subscribes to StatisticsChanged so the statistics reload each
 * time that message is published, and for Promotion or Shop purposes it also loads them once
 * immediately. The one-click command checks the savings limit first. If the limit is exceeded it
 * publishes ShowBuyScreen; otherwise it builds or refreshes a cached configuration and publishes
 * navigation to the scan view.
 */
using System;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using FileFusion.Helpers;
using FileFusion.Interfaces;
using FileFusion.Model;
using FileFusion.Model.Enum;
using FileFusion.Model.Messages;
using FusionGlobal.Enums;
using FusionGlobal.Models;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    ///     DashboardViewModel: maintains Dashboard View specific logic
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        private readonly AppInformation _appInformation;
        private readonly IConfigurationService _configurationService;
        private readonly IAbLog? _log;
        private readonly IMessageHub _messageHub;
        private readonly ISavingsLimitationService _limitationService;
        private GeneralStatistics _generalStatistics;
        /// <summary>
        /// Created on the first one-click run and reused afterwards; later runs replace only
        /// UserConfig, so the scan location stays DefaultLibrary.
        /// </summary>
        private FusionConfiguration _fConfig;

        /// <summary>
        ///     General Statistics for FileFusion Saved Space/Duplicates
        /// </summary>
        public GeneralStatistics GeneralStatistics
        {
            get => _generalStatistics;
            set => SetProperty(ref _generalStatistics, value);
        }

        /// <summary>
        /// Set only in the constructor; at most one of IsWebsite and IsPromotionOrShop is true, and
        /// both stay false for any other purpose.
        /// </summary>
        public bool IsWebsite { get; }

        public bool IsPromotionOrShop { get; }

        #region Commands

        public ICommand StartOneClickCommand { get; }

        #endregion

        public DashboardViewModel(IMessageHub messageHub, 
                                  IAbLog? log,
                                  ISavingsLimitationService limitationService,
                                  IConfigurationService configurationService,
                                  AppInformation appInformation)
        {
            _log = log;
            _messageHub = messageHub;
            _limitationService = limitationService;
            _configurationService = configurationService;
            _appInformation = appInformation;

            StartOneClickCommand = new RelayCommand(InitiateOneClick);

            // The message payload is ignored, and the reload happens for every purpose, not only
            // Promotion or Shop.
            _messageHub.Subscribe<StatisticsChanged>( _ => UpdateGeneralStatistics());

            if (_appInformation.Purpose == Purpose.Promotion ||
                _appInformation.Purpose == Purpose.Shop)
            {
                IsPromotionOrShop = true;
                // Other purposes leave GeneralStatistics at its default until a StatisticsChanged
                // message arrives.
                UpdateGeneralStatistics();
            } 
            else if (_appInformation.Purpose == Purpose.Website) 
            {
                IsWebsite = true;
            }
        }

        private void UpdateGeneralStatistics()
        {
            GeneralStatistics = HistoryHelper.LoadHistorySavings();
        }

        private void InitiateOneClick(object obj)
        {
            // Checked before any configuration work, so an exceeded limit never reaches the scan
            // view.
            if (_limitationService.IsLimitExceeded())
            {
                _log?.Info("Trial limit exceeded");
                _messageHub.Publish(new ShowBuyScreen());

                return;
            }

            // Read on every run so expert settings changed since the previous run take effect.
            var userConfig = _configurationService.GetExpertConfiguration();

            if (_fConfig == null)
            {
                _fConfig = new FusionConfiguration(ScanLocation.DefaultLibrary, null, userConfig);
            }
            else
            {
                _fConfig.UserConfig = userConfig;
            }

            _log?.Info("[CMD] Starting One Click Optimisation...");
            // Each run publishes the same cached configuration instance.
            _messageHub.Publish(new GoToViewWithConfig(View.ScanView, _fConfig));
        }
    }
}
