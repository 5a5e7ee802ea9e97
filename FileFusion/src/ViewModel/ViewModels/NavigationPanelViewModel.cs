/*
 * Keeps the navigation panel's breadcrumb text in step with the page shown and passes menu clicks
 * on. UpdateBreadcrumb is registered with the shared mediator and looks up a resource string for
 * the given View. It stores that view so a language change can repeat the lookup.
 * ChangeViewCommand sends the clicked View to the mediator's colleagues under the ChangeView
 * token.
 */
using System;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using FileFusion.Model.Enum;
using FileFusion.Model.Mediator;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    public class NavigationPanelViewModel : BaseViewModel
    {
        #region Properties

        private readonly IMediator mediator;
        private View currentView;
        private string _breadcrumb;

        public string Breadcrumb
        {
            get => _breadcrumb;
            set => SetProperty(ref _breadcrumb, value);
        }

        public System.Windows.Input.ICommand ChangeViewCommand { get; set; }

        public System.Windows.Input.ICommand ToggleNavigationPanelCommand { get; set; }
        #endregion

        public NavigationPanelViewModel()
        {
            AbstractApplication.Language.LanguageChanged += UpdateBreadcrumbAfterLanguageChanged ;
            mediator = Mediator.Instance;
            mediator.Register(MediatorToken.UpdateBreadcrumb, UpdateBreadcrumb);
            ChangeViewCommand = new RelayCommand(ChangeView);
            // Starts with the OneClick text until the first breadcrumb update arrives.
            Breadcrumb = (string)System.Windows.Application.Current.Resources["FileFusion.Navigation.Breadcrumb.OneClick"];
        }

        private void UpdateBreadcrumbAfterLanguageChanged(LanguageMeta newLanguage)
        {
            UpdateBreadcrumb(currentView);
        }

        private void UpdateBreadcrumb(object obj)
        {
            // Only a boxed View is accepted; null or any other type throws instead of being
            // ignored.
            if (obj == null) throw (new NullReferenceException("Targetview is not set."));
            if (obj.GetType() != typeof(View)) throw (new ArgumentException("Object is not the expected type of View"));

            // Stored before the switch, so a later language change repeats the lookup for this
            // view.
            currentView = (View)obj;

            // Views without a case here, such as Report or ScanView, keep the text that was shown
            // before.
            switch ((View)obj)
            {
                case View.OneClick:
                    // Resources are read at call time, so the text follows whatever resource
                    // dictionary is loaded at that moment.
                    Breadcrumb = (string)System.Windows.Application.Current.Resources["FileFusion.Navigation.Breadcrumb.OneClick"];
                    break;
                case View.Drives:
                    Breadcrumb = (string)System.Windows.Application.Current.Resources["FileFusion.Navigation.Breadcrumb.Drive"];
                    break;
                case View.Folders:
                    Breadcrumb = (string)System.Windows.Application.Current.Resources["FileFusion.Navigation.Breadcrumb.Folder"];
                    break;
                case View.Undo:
                    Breadcrumb = (string)System.Windows.Application.Current.Resources["FileFusion.Navigation.Breadcrumb.Undo"];
                    break;
                case View.TrialExpired:
                    Breadcrumb = (string)System.Windows.Application.Current.Resources["FileFusion.Navigation.Breadcrumb.TrialExpired"];
                    break;
                case View.Settings:
                    Breadcrumb = (string)System.Windows.Application.Current.Resources["FileFusion.Navigation.Breadcrumb.Settings"];
                    break;
            }
        }

        private void ChangeView(object obj)
        {
            // The parameter must be a View; the cast throws for anything else.
            mediator.NotifyColleagues(MediatorToken.ChangeView, (View)obj);
        }
    }
}
