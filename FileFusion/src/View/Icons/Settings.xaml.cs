/*
 * Backs a UserControl loaded from its XAML half and gives it one Brush dependency property, Color,
 * settable from markup, styles or bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        /// <summary>
        /// The parameterless delegate { } converts to a PropertyChangedCallback that does nothing.
        /// No default value is given, so Color is null until set.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(Settings), new PropertyMetadata(
                delegate { })
        );


        public Settings()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Browsable(true)]
        public Brush Color
        {
            get { return (Brush) GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
