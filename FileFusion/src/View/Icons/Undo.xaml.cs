/*
 * Backs a UserControl loaded from its XAML half with one Brush dependency property, Color, that
 * markup, styles or bindings can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for Undo.xaml
    /// </summary>
    public partial class Undo : UserControl
    {
        /// <summary>
        /// Color is null until set because no default value is given. The change callback is empty,
        /// so assigning it runs no code here.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(Undo),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );


        public Undo()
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
