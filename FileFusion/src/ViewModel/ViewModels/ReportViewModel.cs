using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLanguage.Interface;
using Easy.MessageHub;
using FileFusion.Helpers;
using FileFusion.Model.Mediator;
using FileFusion.Model.Messages;
using FusionGlobal.Models;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    ///     ReportViewModel: the result of a replace run, the way back to the start page and the share
    ///     dialog.
    /// </summary>
    public class ReportViewModel : BaseViewModel
    {
        public FusionAnalytics Analytics { get; }

        public string SavedSpace { get; }

        public ShareDialogViewModel ShareDialog { get; }

        public ICommand ShareCommand { get; }

        public ICommand ToStartViewCommand { get; }

        public ReportViewModel(IMessageHub messageHub, ILanguage language, FusionAnalytics analytics = null)
        {
            Analytics = analytics ?? new FusionAnalytics();
            SavedSpace = DataSizeStringHelper.GetStringForDataSize(Analytics.ActualSavings, language: language);

            // The dialog's view model registers for the share tokens, so it is built before they
            // are sent.
            ShareDialog = new ShareDialogViewModel();
            Mediator.Instance.NotifyColleagues(MediatorToken.SetShareInformation, Analytics.ActualSavings);

            ShareCommand = new RelayCommand(_ => Mediator.Instance.NotifyColleagues(MediatorToken.ShowShareDialog));
            ToStartViewCommand = new RelayCommand(_ => messageHub.Publish(new GoToView(View.OneClick)));
        }
    }
}
