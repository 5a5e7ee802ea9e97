/*
 * A user control holding a brush Color and a bool IsGerman as dependency properties, each with a
 * default, and loading its markup in the constructor.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace FileFusion.View.Icons {
    /// <summary>
    /// Interaction logic for Winner.xaml
    /// </summary>
    public partial class Winner : UserControl {

 
        /// <summary>
        /// Color starts as Brushes.Yellow, so an instance nobody configures still reads a non-null
        /// brush.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Winner), new UIPropertyMetadata(Brushes.Yellow));
        /// <summary>
        /// IsGerman reads false until a parent sets or binds it.
        /// </summary>
        public static DependencyProperty IsGermanProperty = DependencyProperty.Register("IsGerman", typeof(bool), typeof(Winner), new UIPropertyMetadata(false));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color {
            get => (Brush)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public bool IsGerman {
            get => (bool)GetValue(IsGermanProperty);
            set => SetValue(IsGermanProperty, value);
        }

        /// <summary>
        /// InitializeComponent loads the markup and must run before the control's visual content
        /// exists.
        /// </summary>
        public Winner() { 
            InitializeComponent();
        }
    }
}
