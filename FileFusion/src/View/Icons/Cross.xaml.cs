/*
 * Backs a UserControl whose visuals come from its XAML half and gives it two Brush dependency
 * properties, Color and MouseOverColor, for markup, styles and bindings to set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for Cross.xaml
    /// </summary>
    public partial class Cross : UserControl
    {
        /// <summary>
        /// No default value is given and the change callback is empty, so Color is null until
        /// assigned and setting it runs nothing here.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(Cross),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush),
            typeof(Cross),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );


        public Cross()
        {
            // Loads the XAML half into this instance. Without this call the control has no
            // content.
            InitializeComponent();
        }

        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Browsable(true)]
        public Brush Color
        {
            // The cast holds because SetValue rejects any value that is not a Brush, the type the
            // property was registered with.
            get { return (Brush) GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Browsable(true)]
        public Brush MouseOverColor
        {
            get { return (Brush) GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
