/*
 * Plays the expert settings panel's file-type filter warning animation whenever a message is sent
 * on the mediator's StartFilterWarningAnimation token.
 */
using FileFusion.Model.Mediator;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FileFusion.View.Controls.Settings
{

    /// <summary>
    /// Interaction logic for ExpertSettings.xaml
    /// </summary>
    public partial class ExpertSettings : UserControl
    {
        public ExpertSettings()
        {
            InitializeComponent();
            // Each constructed instance registers its own handler, and it does so after
            // InitializeComponent so the storyboard resource exists before any message can arrive.
            Mediator.Instance.Register(MediatorToken.StartFilterWarningAnimation, StartFilterWarningAnimation);
        }

        /// <summary>
        /// The message payload is ignored; FindResource throws if the key cannot be found from this
        /// control.
        /// </summary>
        private void StartFilterWarningAnimation(object obj)
        {
            ((Storyboard)FindResource("ShowFileTypeFilterWarning")).Begin();
        }
    }
}
