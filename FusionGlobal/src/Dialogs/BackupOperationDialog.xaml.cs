/*
 * A modal WPF window whose labels come from either an ILanguage or a ResourceDictionary. Both
 * public constructors reduce their source to one translate function. Retry and Ignore close the
 * window through Close(Results), and the caller reads Result once ShowDialog returns.
 */
using AbCommons.Commands;
using AbLanguage.Interface;
using System;
using System.Windows;
using System.Windows.Input;

namespace FusionGlobal.Dialogs
{
    /// <summary>
    /// Asks what to do when the backup of a cleaning run could not be saved. Show it with
    /// ShowDialog and read Result: Retry, Ignore, or Cancel for the cancel button and any other
    /// close.
    /// </summary>
    public partial class BackupOperationDialog : Window
    {
        #region Enums
        public enum Results
        {
            Retry, Ignore, Cancel
        }
        #endregion

        #region Constructors
        public BackupOperationDialog(ILanguage language, string title, string description)
            : this(language.GetTranslation, title, description)
        {
        }

        public BackupOperationDialog(ResourceDictionary resources, string title, string description)
            : this(key => (string)resources[key], title, description)
        {
        }

        /// <summary>
        /// The shared constructor. A missing resource key makes the ResourceDictionary variant
        /// return null, so that label is null.
        /// </summary>
        private BackupOperationDialog(Func<string, string> translate, string title, string description)
        {
            DialogTitle = title;
            DialogDescription = description;
            RetryLabel = translate("FileFusion.Actions.Retry");
            IgnoreLabel = translate("FileFusion.Actions.Ignore");
            CancelLabel = translate("FileFusion.Actions.Cancel");

            // Only Retry and Ignore have commands. Cancel needs none, because Result already holds
            // Cancel.
            RetryCommand = new RelayCommand(o => Close(Results.Retry));
            IgnoreCommand = new RelayCommand(o => Close(Results.Ignore));

            // The get-only properties raise no change notice, so they are filled before
            // InitializeComponent sets up the bindings.
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it and makes ShowDialog
        /// return true.
        /// </summary>
        private void Close(Results result)
        {
            Result = result;
            DialogResult = true;
        }
        #endregion

        #region Properties
        public string DialogTitle { get; }

        public string DialogDescription { get; }

        public string RetryLabel { get; }

        public string IgnoreLabel { get; }

        public string CancelLabel { get; }

        public ICommand RetryCommand { get; }

        public ICommand IgnoreCommand { get; }

        /// <summary>
        /// This default is what any close that bypasses Close(Results) reports.
        /// </summary>
        public Results Result { get; private set; } = Results.Cancel;
        #endregion
    }
}
