/*
 * Gives the settings view model a parameterless constructor that passes the shared app
 * information, App.Settings, the log, the language and the registered user email to its base.
 */
using AbDefault.ViewModel.ViewModels.Settings;
using FileFusion;

namespace FileFusion.ViewModel.ViewModels
{
    public partial class SettingsViewModel : SettingsViewModelBase
    { 
        public SettingsViewModel() : 
            base(
                AbDefault.AbstractApplication.AppInformation, 
                App.Settings, 
                AbDefault.AbstractApplication.Log, 
                AbDefault.AbstractApplication.Language,
                AbRegistration.AbRegistrationFacade.GetUserEmail())
        {

        }
    }
}
