using Client.ViewModels;
using System.Windows;

namespace Client.Views
{
    /// <summary>
    /// Interaction logic for DeviceFindView.xaml
    /// </summary>
    public partial class DeviceFindView : Window
    {
        private DeviceFindViewModel DeviceFindViewModel;

        public DeviceFindView()
        {
            InitializeComponent();
            // Built after InitializeComponent; its base constructor sets this window's title and
            // size.
            DeviceFindViewModel = new DeviceFindViewModel(this);
            DataContext = DeviceFindViewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DeviceFindViewModel.Start();
        }

        /// <summary>
        /// Passes the device found here on to the details step, which opens at this window's
        /// position.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            var next = new DeviceDetailsView(DeviceFindViewModel.Device)
            {
                Left = Left,
                Top = Top
            };
            next.Show();
            Close();
        }
    }
}
