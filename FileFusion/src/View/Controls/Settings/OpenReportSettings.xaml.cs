/*
 * Opens Windows Explorer at the program's folder under the user's local application data when the
 * button is clicked.
 */
using AbDefault;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace FileFusion.View.Controls.Settings
{
    /// <summary>
    /// Interaktionslogik für OpenReportSettings.xaml
    /// </summary>
    public partial class OpenReportSettings : UserControl
    {
        public OpenReportSettings()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string appdata_path = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // If the folder doesn't exist yet, the click does nothing.
            if (Directory.Exists(appdata_path + @"\Obrotia\FileFusion"))
                System.Diagnostics.Process.Start("explorer.exe", appdata_path + @"\Obrotia\FileFusion");
        }
    }
}
