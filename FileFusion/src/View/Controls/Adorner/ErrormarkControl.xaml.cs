/*
 * Shows the first validation error of a bound list as a text message. Whenever ValidationErrors is
 * set, the static callback copies the first entry's ErrorContent into ErrorMessage, which raises
 * PropertyChanged so that bindings to it update. A null or empty list, or a value that isn't an
 * IList<ValidationError>, clears the message to an empty string.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FileFusion.View.Controls.Adorner
{
    /// <summary>
    /// Interaktionslogik für ErrormarkControl.xaml
    /// </summary>
    public partial class ErrormarkControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backs ErrorMessage and stays null until ValidationErrors first gets a value different
        /// from its null default.
        /// </summary>
        private string _errorMessage;

        public IList ValidationErrors
        {
            get { return (IList)GetValue(ValidationErrorsProperty); }
            set { SetValue(ValidationErrorsProperty, value); }
        }

        public static readonly DependencyProperty ValidationErrorsProperty = DependencyProperty.Register("ValidationErrors", typeof(IList), typeof(ErrormarkControl),
            new PropertyMetadata(null, PropertyChangedCallback));

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                // An equal value returns early, so repeating the same message raises no
                // PropertyChanged.
                if (value == _errorMessage)
                    return;

                _errorMessage = value;
                this.OnPropertyChanged("ErrorMessage");
            }
        }

        public ErrormarkControl()
        {
            // In the designer the XAML is never loaded, so the control stays empty there.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            this.InitializeComponent();
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var errorMarkControl = dependencyObject as ErrormarkControl;
            if (errorMarkControl == null)
                return;

            if (dependencyPropertyChangedEventArgs.Property.Name == "ValidationErrors")
            {
                var validationErrorList = (dependencyPropertyChangedEventArgs.NewValue as IList<ValidationError>);
                // Only index 0 is shown: with three errors in the list, the message is the
                // ErrorContent of the first one.
                errorMarkControl.ErrorMessage = (validationErrorList == null || validationErrorList.Count == 0) ? "" : validationErrorList[0].ErrorContent.ToString();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
