/*
 * Looks for a connected device on a BackgroundWorker thread, using a Device that this view model
 * creates itself. On success it shows the port found, enables Next and raises NextEvent. On
 * failure it stops the progress bar and shows the exception message.
 */
using Client.Business;
using System;
using System.ComponentModel;
using System.Windows;

namespace Client.ViewModels
{
    public class DeviceFindViewModel : BaseViewModel
    {
        public Device Device { get; set; }

        public DeviceFindViewModel(Window view):base(view)
        {
            Device = new Device();
            StatusTitle = "Connect your BRADEDEX device to the computer via the USB Port";
            ProgressBarRunning = true;
        }

        public void Start()
        {
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += FindDevice;
            backgroundWorker.RunWorkerAsync();
        }

        private void FindDevice(object sender, DoWorkEventArgs e)
        {
            try
            {
                Device.FindDevice();
                ProgressBarRunning = false;
                // Device.Port is read after FindDevice returns, so it reflects that call.
                StatusInformation = "Found BRADEDEX device on port " + Device.Port;
                NextButtonEnabled = true;
                FireNextEvent("");
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.Message);
                ProgressBarRunning = false;
                StatusError = e1.Message;
            }
        }
    }
}
