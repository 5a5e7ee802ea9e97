using System.Windows;

namespace FileFusion.View.Windows
{
    /// <summary>
    /// The daily reminder shown when the program starts with -remind.
    /// </summary>
    public partial class ReminderPopup : Window
    {
        public ReminderPopup()
        {
            InitializeComponent();
        }

        private void Later_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
