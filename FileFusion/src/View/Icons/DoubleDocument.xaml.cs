/*
 * Backs a UserControl built from its XAML half and adds one Brush dependency property, Color, for
 * markup, styles or bindings to set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for DoubleDocument.xaml
    /// </summary>
    public partial class DoubleDocument : UserControl
    {
        /// <summary>
        /// Color has no default, so it reads null until assigned. The change callback does nothing,
        /// so the value only matters where something reads it.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(DoubleDocument),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );


        public DoubleDocument()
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
