/*
 * Backs a UserControl built from its XAML half and exposes two independent Brush dependency
 * properties, Color and MouseOverColor, that markup, styles and bindings can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for VolumeIcon.xaml
    /// </summary>
    public partial class VolumeIcon : UserControl
    {
        /// <summary>
        /// No default value is given, so Color is null until set. The empty change callback means
        /// assigning a new brush runs nothing in this class.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(VolumeIcon),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );

        /// <summary>
        /// Registered like Color. The name "MouseOverColor" must stay equal to the wrapper
        /// property, because XAML setters and bindings resolve the property by it.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush),
            typeof(VolumeIcon),
            new UIPropertyMetadata(
                new PropertyChangedCallback(delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }))
        );


        public VolumeIcon()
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
            // The cast is safe to rely on because SetValue only accepts a Brush, the type this
            // property was registered with.
            get { return (Brush) GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
