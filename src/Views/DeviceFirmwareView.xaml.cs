using Client.Business;
using Client.Controls;
using Client.ViewModels;
using System.Windows;

namespace Client.Views
{
    /// <summary>
    /// Interaction logic for DeviceFirmwareView.xaml
    /// </summary>
    public partial class DeviceFirmwareView : Window
    {
        private DeviceFirmwareViewModel DeviceFirmwareViewModel;

        public DeviceFirmwareView(Device device)
        {
            InitializeComponent();
            // Built after InitializeComponent; its base constructor sets this window's title and
            // size.
            DeviceFirmwareViewModel = new DeviceFirmwareViewModel(this) { Device = device };
            DataContext = DeviceFirmwareViewModel;
            // Subscribed in the constructor, before Window_Loaded calls Start, so events raised
            // once Start runs reach these handlers.
            DeviceFirmwareViewModel.LoadedEvent += DeviceFirmwareViewModel_LoadedEvent;
            DeviceFirmwareViewModel.RestartEvent += DeviceFirmwareViewModel_RestartEvent;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DeviceFirmwareViewModel.Start();
        }

        private void DeviceFirmwareViewModel_LoadedEvent(object sender, EventMessage e)
        {
            // The events are raised on a worker thread.
            Dispatcher.Invoke(() => FirmwareList.ItemsSource = DeviceFirmwareViewModel.FirmwareListItems);
        }

        private void DeviceFirmwareViewModel_RestartEvent(object sender, EventMessage e)
        {
            // The error stays shown; the user goes back to the start from here.
            Dispatcher.Invoke(() => HomeButton.Visibility = Visibility.Visible);
        }

        /// <summary>
        /// Next is enabled only while a row is selected; SelectedIndex is -1 when the selection is
        /// cleared.
        /// </summary>
        private void FirmwareList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DeviceFirmwareViewModel.NextButtonEnabled = FirmwareList.SelectedIndex >= 0;
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            var next = new HomeView()
            {
                Left = Left,
                Top = Top
            };
            next.Show();
            Close();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // The list holds one item per firmware, in the same order.
            int index = FirmwareList.SelectedIndex;
            // A click can still arrive with no row selected; it does nothing then.
            if (index < 0)
            {
                return;
            }

            // These values are written into the shared Device object, which the flashing view
            // receives.
            Device device = DeviceFirmwareViewModel.Device;
            device.FirmwarePath = DeviceFirmwareViewModel.Firmwares[index].Name;
            device.FirmwareComment = DeviceFirmwareViewModel.Firmwares[index].Comment;
            // ShouldReset comes from the list row, not from the Firmwares entry.
            device.ShouldReset = ((FirmwareListItem)FirmwareList.SelectedItem).ShouldReset;

            var next = new DeviceFlashingView(device)
            {
                Left = Left,
                Top = Top
            };
            next.Show();
            Close();
        }
    }
}
