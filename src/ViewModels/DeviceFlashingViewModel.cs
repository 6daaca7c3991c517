/*
 * Flashes the selected firmware on a BackgroundWorker thread, passing Device.ShouldReset, and
 * shows the outcome in the status properties. The warning starts in StatusError and is cleared on
 * success. Next is enabled after success and after failure alike, and no event is raised in either
 * case.
 */
using Client.Business;
using System;
using System.ComponentModel;
using System.Windows;

namespace Client.ViewModels
{
    public class DeviceFlashingViewModel : BaseViewModel
    {
        public Device Device { get; set; }

        public DeviceFlashingViewModel(Window view)
            : base(view)
        {
            StatusError = "DO NOT DISCONNECT THE BRADEDEX DEVICE UNTIL THE APPLICATION ASKS YOU FOR. SOMETIMES THE APPLICATION NEEDS TO RESET THE DEVICE AFTER UPDATE.";
            ShowProgress = true;
            ProgressBarRunning = true;
        }

        public void Start()
        {
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += FlashingDevice;
            backgroundWorker.RunWorkerAsync();
        }

        void FlashingDevice(object sender, DoWorkEventArgs e)
        {
            try
            {
                Device.FlashDevice(Device.ShouldReset);
                StatusError = "";
                StatusInformation = "UPDATE COMPLETE. YOU CAN NOW DISCONNECT THE DEVICE.";
                NextButtonEnabled = true;
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.Message);
                // On failure the warning is replaced by the exception message.
                StatusError = e1.Message;
                NextButtonEnabled = true;
            }
        }
    }
}
