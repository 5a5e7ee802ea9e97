// Stand-in for the AbDefault library, the maker's application frame: the application base class
// whose statics hold the shared services, and the base of the settings page.
using System.Collections.Generic;
using System.Windows;
using AbCommons.Interfaces;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;

namespace AbDefault
{
    /// <summary>
    /// The application sets the statics on startup, before any window or service uses them.
    /// </summary>
    public abstract class AbstractApplication : Application
    {
        /// <summary>
        /// Command-line switch for a start that opens no main window.
        /// </summary>
        public const string SilentParameter = "-silent";

        public static IAbLog Log { get; set; }

        public static ILanguage Language { get; set; }

        public static AppInformation AppInformation { get; set; }
    }
}

namespace AbDefault.ViewModel.ViewModels.Settings
{
    public class SettingsViewModelBase : BaseViewModel
    {
        public SettingsViewModelBase(AppInformation appInformation, ISettings settings, IAbLog log, ILanguage language, string userEmail)
        {
            Logger = log;
        }

        public IAbLog Logger { get; }

        /// <summary>
        /// Log files beside the application's own log.
        /// </summary>
        public List<string> AdditionalLogFiles { get; } = new List<string>();
    }
}
