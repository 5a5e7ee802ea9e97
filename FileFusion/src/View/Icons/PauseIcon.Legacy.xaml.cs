/*
 * A user control exposing two brush dependency properties, Color and MouseOverColor, which a
 * parent can set, bind or style. The constructor loads the markup, and the CLR wrappers only read
 * and write the registered values.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace FileFusion.View.Icons {
    /// <summary>
    /// Interaction logic for PauseIcon.xaml
    /// </summary>
    public partial class PauseIcon : UserControl {


        /// <summary>
        /// Both properties register with a null default, so neither brush has a value until it is
        /// assigned.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(PauseIcon), new UIPropertyMetadata(null));
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(PauseIcon), new UIPropertyMetadata(null));

        /// <summary>
        /// Browsable with the Common category lists the property under Common in a designer's
        /// property grid.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color {
            get => (Brush)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor {
            get => (Brush)GetValue(MouseOverColorProperty);
            set => SetValue(MouseOverColorProperty, value);
        } 
        public PauseIcon() {
            InitializeComponent();
        }
    }
}
