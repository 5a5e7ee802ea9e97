using AbCommons.ViewModels;

namespace FusionGlobal.Models;

/// <summary>
/// Base of the bindable models: raises PropertyChanged when a property changes, as the view
/// models' base does.
/// </summary>
public class BaseModel : BaseViewModel
{
}
