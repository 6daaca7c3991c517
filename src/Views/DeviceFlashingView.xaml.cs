using Client.Business;
using Client.ViewModels;
using System.Windows;

namespace Client.Views
{
    /// <summary>
    /// Interaction logic for DeviceFlashingView.xaml
    /// </summary>
    public partial class DeviceFlashingView : Window
    {
        private DeviceFlashingViewModel DeviceFlashingViewModel;

        public DeviceFlashingView(Device device)
        {
            InitializeComponent();
            // Built after InitializeComponent; its base constructor sets this window's title and
            // size.
            DeviceFlashingViewModel = new DeviceFlashingViewModel(this) { Device = device };
            DataContext = DeviceFlashingViewModel;
        }

        /// <summary>
        /// Flashing starts as soon as the window has loaded, with no further user action.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DeviceFlashingViewModel.Start();
        }

        /// <summary>
        /// From here the only way on is a new home window at this window's position.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            var next = new HomeView()
            {
                Left = Left,
                Top = Top
            };
            next.Show();
            Close();
        }
    }
}
