using Client.Business;
using Client.ViewModels;
using System.Windows;

namespace Client.Views
{
    /// <summary>
    /// Interaction logic for DownloadView.xaml
    /// </summary>
    public partial class DownloadView : Window
    {
        private DownloadViewModel DownloadViewModel;

        public DownloadView()
        {
            InitializeComponent();
            // Built after InitializeComponent; its base constructor sets this window's title and
            // size.
            DownloadViewModel = new DownloadViewModel(this);
            DataContext = DownloadViewModel;
            DownloadViewModel.NextEvent += DownloadViewModel_NextEvent;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DownloadViewModel.Start();
        }

        private void DownloadViewModel_NextEvent(object sender, EventMessage e)
        {
            // Raised on a worker thread, so the next window is opened on the UI thread.
            Dispatcher.Invoke(() => NextButton_Click(this, null));
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            var next = new DeviceFindView()
            {
                Left = Left,
                Top = Top
            };
            next.Show();
            Close();
        }
    }
}
