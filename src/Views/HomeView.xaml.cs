/*
 * Code-behind for the start window. It creates HomeViewModel, which titles and sizes the window,
 * opens the download screen at the same position when Start is clicked, and launches Windows
 * Device Manager from the device button.
 */
using Client.Properties;
using System.Windows;
using System.Windows.Controls;
using Client.ViewModels;
using Client.Controls;
using System.Diagnostics;

namespace Client.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : Window
    {
        private HomeViewModel HomeViewModel;

        public HomeView()
        {
            InitializeComponent();
            HomeViewModel = new HomeViewModel(this);
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            var next = new DownloadView()
            {
                Left = Left,
                Top = Top
            };
            next.Show();
            Close();
        }

        private void DeviceButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("devmgmt.msc");
        }
    }
}
