/*
 * Drives the share dialog that lets a user pass on the data size saved, either as a mailto e-mail
 * or as text on the clipboard. Visibility and the savings figure are set only through mediator
 * tokens registered in the constructor, so other view models open, close and fill the dialog
 * without a reference to it. The savings value stored by SetShareInformation is reused when the
 * e-mail or clipboard text is built, and a failed mail launch falls back to the clipboard.
 */
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using FileFusion.Helpers;
using FileFusion.Model.Mediator;
using FileFusion.ViewModel.Converter;
using FusionReversion;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace FileFusion.ViewModel.ViewModels
{
    public class ShareDialogViewModel:BaseViewModel
    {
        #region [Fields]
        private readonly IMediator mediator;
        private Visibility _dialogVisibility;
        /// <summary>
        /// Stays 0 until SetShareInformation runs, so sharing before then formats zero while the
        /// dialog text still shows "?".
        /// </summary>
        private long _actualSavings;
        private string _shareInformation;
        #endregion

        #region [Properties]

        public Visibility DialogVisibility
        {
            get { return _dialogVisibility; }
            set { SetProperty(ref _dialogVisibility, value); }
        }

        public string ShareInformation
        {
            get { return _shareInformation; }
            set { SetProperty(ref _shareInformation, value); }
        }
        #endregion

        #region [Commands]
        public ICommand CloseDialogCommand { get; set; }

        public ICommand SendMailViaMailClientCommand { get; set; }

        public ICommand CopyToClipboardCommand { get; set; }
        #endregion

        #region [Constructor Logic]
        public ShareDialogViewModel():base()
        {
            mediator = Mediator.Instance;
            mediator.Register(MediatorToken.ShowShareDialog, ShowShareDialog);
            mediator.Register(MediatorToken.HideShareDialog, HideShareDialog);
            mediator.Register(MediatorToken.SetShareInformation, SetShareInformation);

            CloseDialogCommand = new RelayCommand(CloseDialog);
            SendMailViaMailClientCommand = new RelayCommand(SendMail);
            CopyToClipboardCommand = new RelayCommand(CopyToClipboard);
            DialogVisibility = Visibility.Collapsed;

            // Placeholder text until a savings figure arrives.
            ShareInformation = String.Format((string)Application.Current.FindResource("FileFusion.ShareDialog.Savings"), "?");
        }
        #endregion

        #region [Command Logic]

        private void CopyToClipboard(object obj)
        {
            // The text is a greeting, a savings line, an interest paragraph and a redeem line
            // ending in a fixed link, separated by Environment.NewLine breaks.
            System.Windows.Forms.Clipboard.SetDataObject((string)Application.Current.FindResource("FileFusion.ShareDialog.Email.Greeting") + Environment.NewLine +
                                            String.Format((string)Application.Current.FindResource("FileFusion.ShareDialog.Savings"), DataSizeStringHelper.GetStringForDataSize(_actualSavings, culture: System.Globalization.CultureInfo.CurrentCulture)) + Environment.NewLine + Environment.NewLine +
                                            (string)Application.Current.FindResource("FileFusion.ShareDialog.Savings.Clipboard.Interest") + Environment.NewLine + Environment.NewLine +
                                            (string)Application.Current.FindResource("FileFusion.ShareDialog.Savings.Clipboard.RedeemHere") + " https://go.vendor.example/filefusion-tell-a-friend-20");
        }

        private void SendMail(object obj)
        {
            
            string greeting = (string)Application.Current.FindResource("FileFusion.ShareDialog.Email.Greeting");
            string subject = (string)Application.Current.FindResource("FileFusion.ShareDialog.Email.Subject");

            // Uses the URL-encoded resource variant because the text becomes part of a mailto
            // query.
            string message = String.Format((string)Application.Current.FindResource("FileFusion.ShareDialog.Savings.URLEncoded"), DataSizeStringHelper.GetStringForDataSize(_actualSavings, culture: System.Globalization.CultureInfo.CurrentCulture));

            // %0D%0A is an encoded CR LF, so two of them leave a blank line after the greeting in
            // the mail body.
            string content = greeting + ", %0D%0A%0D%0A" + message + " https://go.vendor.example/filefusion-tell-a-friend-20";

            try
            {
                InternetHelper.OpenUrl("mailto:?subject=" + subject + "&body=" + content);
            }
            catch (Exception)
            {
                // If the mail link cannot be opened, the same text goes to the clipboard and other
                // colleagues are told to switch the share method.
                CopyToClipboard(null);
                mediator.NotifyColleagues(MediatorToken.SwitchShareMethod);
            }
        }

        private void CloseDialog(object obj)
        {
            // This view model is itself registered for HideShareDialog, so the token collapses its
            // own dialog as well as reaching other colleagues.
            mediator.NotifyColleagues(MediatorToken.HideShareDialog);
            mediator.NotifyColleagues(MediatorToken.SwitchShareMethodBack);
        }
        #endregion

        #region [Internal Logic]

        private void ShowShareDialog(object obj)
        {
            DialogVisibility = Visibility.Visible;
        }

        private void HideShareDialog(object obj)
        {
            DialogVisibility = Visibility.Collapsed;
        }

        private void SetShareInformation(object obj)
        {
            // The object must be a boxed long; a boxed int or null throws on the cast.
            _actualSavings = (long)obj;
            ShareInformation = String.Format((string)Application.Current.FindResource("FileFusion.ShareDialog.Savings"), DataSizeStringHelper.GetStringForDataSize((long)obj, culture: System.Globalization.CultureInfo.CurrentCulture));
        }
        #endregion
    }
}
