/*
 * Info icon control whose only added member is a Brush-typed Color dependency property, shown
 * under Common in the designer, for binding or styling the icon's color.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for InfoIcon.xaml
    /// </summary>
    public partial class InfoIcon : UserControl
    {
        public InfoIcon() { InitializeComponent(); }
        /// <summary>
        /// UIPropertyMetadata(null) gives Color a null default until a value is set.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(InfoIcon), new UIPropertyMetadata(null));
        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue, because WPF bindings bypass it.
        /// </summary>
        [Browsable(true), Category("Common")]
        public Brush Color
        {
            get => (Brush)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
