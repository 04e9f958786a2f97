/*
 * Hosts the studio control in a window and hands the window's closing event on to it.
 */
using System.ComponentModel;
using System.Windows;

namespace SQLStudio
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.sQLStudioControl1.OnClosing();
        }
    }
}
