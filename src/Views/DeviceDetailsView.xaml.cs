using Client.Business;
using Client.ViewModels;
using System.Windows;

namespace Client.Views
{
    /// <summary>
    /// Interaction logic for DeviceDetailsView.xaml
    /// </summary>
    public partial class DeviceDetailsView : Window
    {
        private DeviceDetailsViewModel DeviceDetailsViewModel;

        public DeviceDetailsView(Device device)
        {
            InitializeComponent();
            // Built after InitializeComponent; its base constructor sets this window's title and
            // size.
            DeviceDetailsViewModel = new DeviceDetailsViewModel(this) { Device = device };
            DataContext = DeviceDetailsViewModel;
        }

        /// <summary>
        /// Start is called once the window is loaded, after the constructor has set the
        /// DataContext.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DeviceDetailsViewModel.Start();
        }

        /// <summary>
        /// Opens the firmware step with the same Device object, placed where this window stands,
        /// and then closes this window.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            var next = new DeviceFirmwareView(DeviceDetailsViewModel.Device)
            {
                Left = Left,
                Top = Top
            };
            next.Show();
            Close();
        }
    }
}
