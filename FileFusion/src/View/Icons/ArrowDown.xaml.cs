/*
 * Backs a UserControl built from its XAML half and gives it one Brush dependency property, Color,
 * that markup, styles and bindings can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for ArrowDown.xaml
    /// </summary>
    public partial class ArrowDown : UserControl
    {
        /// <summary>
        /// The change callback is empty and no default value is given, so Color reads null until
        /// something sets it, and a change runs no code in this class.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(ArrowDown),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );


        public ArrowDown()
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
