/*
 * A user control whose code-behind only loads its markup in the constructor, so any behaviour it
 * shows comes from that markup and the bindings it declares.
 */
using System.Windows.Controls;
using System.Windows;
using FileFusion.View.InterFace;
using Autofac;
using Ookii.Dialogs.Wpf;
using FusionGlobal.Context;
using FileFusion.Helpers;
using FileFusion.View.Icons;
using System.Windows.Media.Animation;
using AbDefault.Properties;
using AbDefault.Models;
using AbDefault.Sources.Interfaces;
using Easy.MessageHub;

namespace FileFusion.View.Views { 
    public partial class DriveSelectionView : UserControl {
      
        public DriveSelectionView() {
            InitializeComponent();
        }

    }

}
