using FileFusion.View.Controls;
using FileFusion.View.Icons;
using FileFusion.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FileFusion.View.Views
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : UserControl
    {
        public ReportView()
        {
            InitializeComponent();
            // Both buttons start collapsed and show once the report's data arrives.
            ShareButton.Visibility = Visibility.Collapsed;
            ToStartViewButton.Visibility = Visibility.Collapsed;
            DataContextChanged += (_, _) => ShareButton.Visibility = ToStartViewButton.Visibility = Visibility.Visible;
        }
    }
}
