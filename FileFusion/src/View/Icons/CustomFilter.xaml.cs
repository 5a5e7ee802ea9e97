/*
 * Filter icon control that exposes a Brush-typed Color dependency property, so its XAML and its
 * users can bind or style the icon's color.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for CustomFilter.xaml
    /// </summary>
    public partial class CustomFilter : UserControl
    {
        public CustomFilter() { InitializeComponent(); }
        /// <summary>
        /// Registered without metadata, so Color defaults to null until it is set.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(CustomFilter));

        /// <summary>
        /// Bindings and styles bypass this wrapper and use ColorProperty directly, so the accessors
        /// must only call GetValue and SetValue.
        /// </summary>
        public Brush Color
        {
            get => (Brush)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
