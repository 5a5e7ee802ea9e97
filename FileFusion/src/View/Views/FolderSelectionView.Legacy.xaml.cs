/*
 * A user control whose code-behind only loads its markup in the constructor, leaving its behaviour
 * to that markup.
 */
using System.Windows.Controls;
using System.Windows;
using FileFusion.View.InterFace;
using Autofac;
using Ookii.Dialogs.Wpf;
using FileFusion.Helpers;
using FileFusion.View.Icons;
using System.Windows.Media.Animation;


namespace FileFusion.View.Views { 
    public partial class FolderSelectionView : UserControl {
      
        public FolderSelectionView() {
            InitializeComponent();
        }

    }

}
