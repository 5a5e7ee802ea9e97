/*
 * A modal WPF dialog that asks a yes-or-no question and reports the answer through Result. The
 * constructor registers the title, description, label and visibility dependency properties on
 * first use and sets this dialog's title and description. It then builds the two RelayCommands and
 * only afterwards loads the XAML. Yes and No record their answer, mark the close as deliberate and
 * close the window; the Closing handler turns any other close into Cancel. Every path sets
 * DialogResult to true, so callers must read Result, not the ShowDialog return value, to tell the
 * answers apart.
 */
using AbCommons.Commands;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;

namespace FusionGlobal.Dialogs
{
    public partial class ContinueCleaningDialog : Window
    {
        #region Enums
        /// <summary>
        /// This dialog only ever produces None, Yes, No and Cancel. None remains if Result is read
        /// before any close path has run.
        /// </summary>
        public enum Results
        {
            Retry, Cancel, Ignore, Yes, No, None
        }
        #endregion

        #region Fields
        /// <summary>
        /// Yes and No set this before calling Close, so the Closing handler that follows does not
        /// overwrite their answer with Cancel.
        /// </summary>
        private bool ClosedByCode;
        #endregion

        #region Constructor
        public ContinueCleaningDialog(ResourceDictionary resources, string title, string description)
        {
            // Each property is registered only once per process, with the first dialog's texts as
            // default metadata; title and description are therefore set on every dialog below.
            OperationLabelProperty = OperationLabelProperty ?? DependencyProperty.Register("OperationLabel", typeof(string), typeof(ContinueCleaningDialog), new PropertyMetadata((string)resources["FileFusion.Actions.Ignore"]));
            // Unlike the title and description, the labels and visibility are not set per dialog.
            // Every dialog therefore shows the button texts taken from the first dialog's
            // resources, unless a caller sets them.
            NoVisibilityProperty = NoVisibilityProperty ?? DependencyProperty.Register("NoVisibility", typeof(Visibility), typeof(ContinueCleaningDialog), new PropertyMetadata(Visibility.Visible));
            NoLabelProperty = NoLabelProperty ?? DependencyProperty.Register("NoLabel", typeof(string), typeof(ContinueCleaningDialog), new PropertyMetadata((string)resources["FileFusion.Actions.No"]));
            YesLabelProperty = YesLabelProperty ?? DependencyProperty.Register("YesLabel", typeof(string), typeof(ContinueCleaningDialog), new PropertyMetadata((string)resources["FileFusion.Actions.Yes"]));
            DialogTitleProperty = DialogTitleProperty ?? DependencyProperty.Register("DialogTitle", typeof(string), typeof(ContinueCleaningDialog), new PropertyMetadata(title));
            DialogDescriptionProperty = DialogDescriptionProperty ?? DependencyProperty.Register("DialogDescription", typeof(string), typeof(ContinueCleaningDialog), new PropertyMetadata(description));
            DialogTitle = title;
            DialogDescription = description;

            NoCommand = new RelayCommand(No);
            YesCommand = new RelayCommand(Yes);

            // Loads the XAML only once the dependency properties are registered and both commands
            // exist.
            InitializeComponent();
        }
        #endregion

        #region Methods
        private void No(object o)
        {
            ClosedByCode = true;
            // Result is set before Close, so it already holds the answer when ShowDialog returns
            // to the caller.
            Result = Results.No;
            DialogResult = true;
            Close();
        }

        private void Yes(object o)
        {
            ClosedByCode = true;
            Result = Results.Yes;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// When it handles the window's Closing event, only a close that did not come from Yes or
        /// No is recorded as Cancel, for example the window's close button. DialogResult is set to
        /// true here too, so ShowDialog returns the same value as for Yes and No.
        /// </summary>
        private void dialog_Closing(object sender, CancelEventArgs e)
        {
            if (!ClosedByCode)
            {
                Result = Results.Cancel;
                DialogResult = true;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// These six properties stay null until the first dialog's constructor registers them. The
        /// two command properties below are instead registered when the type is initialised.
        /// </summary>
        public static DependencyProperty DialogTitleProperty { get; private set; } = null;
        public static DependencyProperty DialogDescriptionProperty { get; private set; } = null;
        public static DependencyProperty OperationLabelProperty { get; private set; } = null;
        public static DependencyProperty NoVisibilityProperty { get; private set; } = null;
        public static DependencyProperty NoLabelProperty { get; private set; } = null;
        public static DependencyProperty YesLabelProperty { get; private set; } = null;
        public static readonly DependencyProperty YesCommandProperty = DependencyProperty.Register("YesCommand", typeof(ICommand), typeof(ContinueCleaningDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty NoCommandProperty = DependencyProperty.Register("NoCommand", typeof(ICommand), typeof(ContinueCleaningDialog), new PropertyMetadata(null));

        public string OperationLabel
        {
            get { return (string)GetValue(OperationLabelProperty); }
            set { SetValue(OperationLabelProperty, value); }
        }

        public string NoLabel
        {
            get { return (string)GetValue(NoLabelProperty); }
            set { SetValue(NoLabelProperty, value); }
        }

        public string YesLabel
        {
            get { return (string)GetValue(YesLabelProperty); }
            set { SetValue(YesLabelProperty, value); }
        }

        public ICommand NoCommand
        {
            get { return (ICommand)GetValue(NoCommandProperty); }
            set { SetValue(NoCommandProperty, value); }
        }

        public ICommand YesCommand
        {
            get { return (ICommand)GetValue(YesCommandProperty); }
            set { SetValue(YesCommandProperty, value); }
        }

        public Visibility NoVisibility
        {
            get { return (Visibility)GetValue(NoVisibilityProperty); }
            set { SetValue(NoVisibilityProperty, value); }
        }
        

        public string DialogTitle
        {
            get { return (string)GetValue(DialogTitleProperty); } 
            set { SetValue(DialogTitleProperty, value); }
        }

        public string DialogDescription
        {
            get { return (string)GetValue(DialogDescriptionProperty); }
            set { SetValue(DialogDescriptionProperty, value); }
        }

        /// <summary>
        /// Starts as None and is then set by Yes, by No or by the Closing handler.
        /// </summary>
        public Results Result { get; private set; } = Results.None;
        #endregion
    }
}
