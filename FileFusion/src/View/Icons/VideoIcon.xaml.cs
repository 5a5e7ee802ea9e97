/*
 * Backs a UserControl built from its XAML half and adds one Brush dependency property, Color, for
 * markup, styles and bindings to set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for VideoIcon.xaml
    /// </summary>
    public partial class VideoIcon : UserControl
    {
        /// <summary>
        /// The parameterless delegate { } converts to a PropertyChangedCallback that does nothing.
        /// With no default value, Color is null until assigned.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush),
            typeof(VideoIcon),
            new PropertyMetadata(delegate { })
        );


        public VideoIcon()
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
