using System.Windows.Controls;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Логика взаимодействия для Attention.xaml
    /// </summary>
    public partial class Attention : UserControl
    {
        /// <summary>
        /// Exposes no brush property, unlike most icons here, so it cannot be recoloured through
        /// one.
        /// </summary>
        public Attention()
        {
            InitializeComponent();
        }
    }
}
