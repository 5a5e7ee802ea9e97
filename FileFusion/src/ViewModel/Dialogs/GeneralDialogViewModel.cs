using System.Windows;
using AbCommons.ViewModels;
using AbLanguage.Interface;

namespace FileFusion.ViewModel.Dialogs
{
    /// <summary>
    /// Content of the GeneralDialog: title, glyph, description and one or two buttons whose
    /// labels and styles are resource keys.
    /// </summary>
    public class GeneralDialogViewModel : BaseViewModel
    {
        /// <summary>
        /// Made by the container; the labels and styles are resource keys.
        /// </summary>
        public delegate GeneralDialogViewModel Factory(MessageBoxButton button, string okKey, string cancelKey, string okStyle, string cancelStyle, bool isCancelDefault);

        private string _title;
        private string _glyphResource;
        private string _description;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Key of the graphic shown beside the title.
        /// </summary>
        public string GlyphResource
        {
            get => _glyphResource;
            set
            {
                SetProperty(ref _glyphResource, value);
                InvokePropertyChanged(nameof(Glyph));
            }
        }

        public object Glyph => _glyphResource == null ? null : Application.Current.TryFindResource(_glyphResource);

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string OkText { get; }
        public string CancelText { get; }
        public Style OkStyle { get; }
        public Style CancelStyle { get; }
        public bool ShowCancelButton { get; }
        public bool IsOkDefault { get; }
        public bool IsCancelDefault { get; }

        public GeneralDialogViewModel(MessageBoxButton button, string okKey, string cancelKey, string okStyle, string cancelStyle, bool isCancelDefault, ILanguage language)
        {
            OkText = language.GetTranslation(okKey);
            CancelText = language.GetTranslation(cancelKey);
            OkStyle = Application.Current.TryFindResource(okStyle) as Style;
            CancelStyle = Application.Current.TryFindResource(cancelStyle) as Style;
            ShowCancelButton = button != MessageBoxButton.OK;
            IsOkDefault = !isCancelDefault;
            IsCancelDefault = isCancelDefault;
        }
    }
}
