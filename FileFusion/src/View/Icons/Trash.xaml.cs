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
    ///     Interaction logic for Trash.xaml
    /// </summary>
    public partial class Trash : UserControl
    {
        /// <summary>
        /// The parameterless delegate { } serves as an empty change callback. With no default
        /// value, Color reads null until assigned.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(Trash), new UIPropertyMetadata(
                delegate { })
        );

        public Brush Color
        {
            get { return (Brush) GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }


        public Trash()
        {
            InitializeComponent();
        }
    }
}
