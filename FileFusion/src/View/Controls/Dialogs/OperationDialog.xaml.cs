/*
 * Hosts a dialog whose title, description, button labels, cancel visibility and the two commands
 * for continuing and cancelling are all dependency properties. A parent view can therefore bind or
 * set each of them for every use of the dialog. The class holds no logic beyond these properties,
 * and the XAML loaded by InitializeComponent decides how they are shown.
 */
using AbDefault;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace FileFusion.View.Controls.Dialogs
{
    /// <summary>
    /// Interaktionslogik für OperationDialog.xaml
    /// </summary>
    public partial class OperationDialog : UserControl
    {
        /// <summary>
        /// Title and description default to empty strings and both commands default to null, so a
        /// dialog without bindings has blank text and no commands.
        /// </summary>
        public static readonly DependencyProperty DialogTitleProperty = DependencyProperty.Register("DialogTitle", typeof(string), typeof(OperationDialog), new PropertyMetadata(""));
        public static readonly DependencyProperty DialogDescriptionProperty = DependencyProperty.Register("DialogDescription", typeof(string), typeof(OperationDialog), new PropertyMetadata(""));
        public static readonly DependencyProperty ContinueCommandProperty = DependencyProperty.Register("ContinueCommand", typeof(ICommand), typeof(OperationDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(OperationDialog), new PropertyMetadata(null));
        /// <summary>
        /// This default is read from the application resources once, while the type's static fields
        /// are set up. The resource must exist by then, later changes to it don't change this
        /// default, and a missing key makes the default null.
        /// </summary>
        public static readonly DependencyProperty OperationLabelProperty = DependencyProperty.Register("OperationLabel", typeof(string), typeof(OperationDialog),
            new PropertyMetadata((string)Application.Current.Resources["FileFusion.Actions.Continue"]));

        /// <summary>
        /// Cancel is visible by default; set it to Collapsed or Hidden for a dialog with only one
        /// action.
        /// </summary>
        public static readonly DependencyProperty CancelVisibilityProperty = DependencyProperty.Register("CancelVisibility", typeof(Visibility), typeof(OperationDialog),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// This default comes from the resources in the same one-time way as OperationLabel's.
        /// </summary>
        public static readonly DependencyProperty CancelLabelProperty = DependencyProperty.Register("CancelLabel", typeof(string), typeof(OperationDialog),
            new PropertyMetadata((string)Application.Current.Resources["FileFusion.Actions.Cancel"]));

        public string OperationLabel
        {
            get { return (string)GetValue(OperationLabelProperty); }
            set { SetValue(OperationLabelProperty, value); }
        }

        public string CancelLabel
        {
            get { return (string)GetValue(CancelLabelProperty); }
            set { SetValue(CancelLabelProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public ICommand ContinueCommand
        {
            get { return (ICommand)GetValue(ContinueCommandProperty); }
            set { SetValue(ContinueCommandProperty, value); }
        }

        public Visibility CancelVisibility
        {
            get { return (Visibility)GetValue(CancelVisibilityProperty); }
            set { SetValue(CancelVisibilityProperty, value); }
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

        public OperationDialog()
        {
            InitializeComponent();
        }
    }
}
