using System.Windows.Controls;

namespace FileFusion.View.Notifications
{
    /// <summary>
    /// One notification; its DataContext is a NotificationViewModel.
    /// </summary>
    public partial class DefaultNotification : UserControl
    {
        public DefaultNotification() { InitializeComponent(); }
    }
}
