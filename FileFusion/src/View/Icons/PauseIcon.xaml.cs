/*
 * Pause icon control with two Brush-typed dependency properties, a normal Color and a
 * MouseOverColor, both shown under Common in the designer. The class only stores the two values;
 * nothing here switches between them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for PauseIcon.xaml
    /// </summary>
    public partial class PauseIcon : UserControl
    {
        public PauseIcon() { InitializeComponent(); }
        /// <summary>
        /// Both properties default to null through UIPropertyMetadata(null).
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(PauseIcon), new UIPropertyMetadata(null));
        [Browsable(true), Category("Common")]
        public Brush Color
        {
            get => (Brush)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// Only stored here for bindings and styles to read; no code in this class applies it when
        /// the mouse is over the icon.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(PauseIcon), new UIPropertyMetadata(null));
        /// <summary>
        /// The wrapper must stay limited to GetValue and SetValue, because bindings do not call it.
        /// </summary>
        [Browsable(true), Category("Common")]
        public Brush MouseOverColor
        {
            get => (Brush)GetValue(MouseOverColorProperty);
            set => SetValue(MouseOverColorProperty, value);
        }
    }
}
