using FileFusion.Model.Enum;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    /// Definition of ViewChanged delegate
    /// </summary>
    /// <param name="view">Current view.</param>
    /// <param name="parameter">Parameter passed along with the view change.</param>
    public delegate void ViewChanged(View view, object parameter);
}
