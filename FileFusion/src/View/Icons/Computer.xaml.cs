/*
 * Backs a UserControl built from its XAML half and exposes two Brush dependency properties, Color
 * and MouseOverColor, that markup, styles and bindings can set separately.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for Computer.xaml
    /// </summary>
    public partial class Computer : UserControl
    {
        /// <summary>
        /// With no default value, Color stays null until set. The callback body is empty, so
        /// changes cause no side effects here.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(Computer),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );

        /// <summary>
        /// The registered name "MouseOverColor" has to match the wrapper property below, or XAML
        /// setters and bindings will not resolve to this dependency property.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush),
            typeof(Computer),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );


        public Computer()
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

        [System.ComponentModel.Category("Common")]
        [System.ComponentModel.Browsable(true)]
        public Brush MouseOverColor
        {
            get { return (Brush) GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
