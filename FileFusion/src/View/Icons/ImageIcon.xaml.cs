/*
 * Image icon control that exposes a Brush-typed Color dependency property, which appears in the
 * designer's Common category, so the icon can be recolored through binding or styling.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for ImageIcon.xaml
    /// </summary>
    public partial class ImageIcon : UserControl
    {
        public ImageIcon() { InitializeComponent(); }
        /// <summary>
        /// Registered without metadata, so the default Color is null.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(ImageIcon));
        /// <summary>
        /// Browsable and Category make the property appear under Common in the designer's property
        /// grid.
        /// </summary>
        [Browsable(true), Category("Common")]
        public Brush Color
        {
            get => (Brush)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
