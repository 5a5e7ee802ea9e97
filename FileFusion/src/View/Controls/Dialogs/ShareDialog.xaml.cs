/*
 * Plays one of two storyboards when the shared mediator sends the SwitchShareMethod or
 * SwitchShareMethodBack token. Other code can then switch the share method shown without holding a
 * reference to this control.
 */
using FileFusion.Model.Mediator;
using System.Windows.Controls;

namespace FileFusion.View.Controls.Dialogs
{
    /// <summary>
    /// Interaktionslogik für ShareDialog.xaml
    /// </summary>
    public partial class ShareDialog : UserControl
    {
        private IMediator mediator;

        public ShareDialog()
        {
            InitializeComponent();
            this.mediator = Mediator.Instance;
            // Each new ShareDialog registers its own pair of handlers here.
            this.mediator.Register(MediatorToken.SwitchShareMethod, SwitchShareMethod);
            this.mediator.Register(MediatorToken.SwitchShareMethodBack, SwitchShareMethodBack);
        }

        private void SwitchShareMethodBack(object obj)
        {
            // The storyboard is looked up by key in SharingUserControl's resources, and the
            // mediator argument is ignored.
            var storyboardBack = (System.Windows.Media.Animation.Storyboard)SharingUserControl.Resources["SwitchShareMethodBack"];
            storyboardBack.Begin();
        }

        private void SwitchShareMethod(object obj)
        {
            var storyboard = (System.Windows.Media.Animation.Storyboard)SharingUserControl.Resources["SwitchShareMethod"];
            storyboard.Begin();
        }
    }
}
