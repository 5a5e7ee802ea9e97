/*
 * Code-behind for a user control that starts a storyboard from its resources when it is built and
 * whenever asked again.
 */
using System.Windows.Controls;

namespace FileFusion.View.Controls;

public partial class FileProcessingAnimation : UserControl
{
	public FileProcessingAnimation()
	{
		InitializeComponent();
		// This call must come after InitializeComponent, which creates FileProcessingControl and
		// the resources it holds.
		BeginAnimation();
	}

	public void StartPulsating() => BeginAnimation();

	public void BeginAnimation()
	{
		var sb = (System.Windows.Media.Animation.Storyboard)FileProcessingControl.Resources["ProcessingFilesStoryBoard"];
		sb.Begin();
	}
}
