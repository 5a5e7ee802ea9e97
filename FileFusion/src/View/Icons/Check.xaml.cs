/*
 * Backs a UserControl built from its XAML half and gives it two independent Brush dependency
 * properties, Color and MouseOverColor, that markup, styles and bindings can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for Check.xaml
    /// </summary>
    public partial class Check : UserControl
    {
        /// <summary>
        /// No default value is given, so Color is null until assigned, and the empty change
        /// callback means a new value triggers nothing here.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(Check),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );

        /// <summary>
        /// Registered like Color. The string name must stay equal to the wrapper property's name,
        /// because XAML and bindings find the dependency property by that name.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush),
            typeof(Check),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );


        public Check()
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
