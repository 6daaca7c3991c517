/*
 * Reads device information on a BackgroundWorker thread and reports the outcome through the status
 * properties, raising NextEvent only on success. Device must be assigned before Start, because the
 * constructor does not create one.
 */
using Client.Business;
using System;
using System.Windows;

namespace Client.ViewModels
{
    public class DeviceDetailsViewModel:BaseViewModel
    {
        public Device Device { get; set; }

        public DeviceDetailsViewModel(Window view) : base(view)
        {
            StatusTitle = "Reading BRADEDEX device information";
            ShowProgress = true;
            ProgressBarRunning = true;
        }

        public void Start()
        {
            var backgroundWorker = new System.ComponentModel.BackgroundWorker();
            backgroundWorker.DoWork += GetDeviceInfo;
            backgroundWorker.RunWorkerAsync();
        }

        void GetDeviceInfo(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                Device.GetDeviceInfo(true);
                ShowProgress = false;
                ShowResult = true;
                NextButtonEnabled = true;
                FireNextEvent("");
            }
            catch (Exception e1)
            {
                // A failure leaves ShowProgress true and NextButtonEnabled false; only the message
                // is shown and no event is raised.
                Console.WriteLine(e1.Message);
                ProgressBarRunning = false;
                StatusError = e1.Message;
            }
        }
    }
}
