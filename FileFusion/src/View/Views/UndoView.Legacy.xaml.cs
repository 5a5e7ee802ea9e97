/*
 * A user control whose code-behind only loads its markup in the constructor, so its behaviour
 * lives in that markup.
 */
using System.Windows.Controls;
using System.Windows;
using FileFusion.View.InterFace;
using Autofac;
using Ookii.Dialogs.Wpf;
using FileFusion.Helpers;
using FileFusion.View.Icons;
using System.Windows.Media.Animation;
using FusionBackup.Models;

namespace FileFusion.View.Views { 
    public partial class UndoView : UserControl {
      
        public UndoView() {
            InitializeComponent(); 
        }

    }

}
