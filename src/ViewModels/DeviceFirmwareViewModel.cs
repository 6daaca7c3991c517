/*
 * Lists the firmware versions available for a device whose information has already been read. On a
 * BackgroundWorker thread it stops while the device reports an active flight, except for two
 * device types. Otherwise it asks BradedexM3 for the matching, hash-checked files and builds one
 * FirmwareListItem per file in the same order, so FirmwareListItems[i] describes Firmwares[i]. A
 * successful result ends in LoadedEvent; no files, an active flight or any exception ends in
 * RestartEvent.
 */
using Client.Business;
using Client.Controls;
using Client.Legacy;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Client.ViewModels
{
    public class DeviceFirmwareViewModel : BaseViewModel
    {
        public Device Device { get; set; }
        public Firmware[] Firmwares { get; set; }

        public List<FirmwareListItem> FirmwareListItems { get; set; }

        public DeviceFirmwareViewModel(Window view) : base(view)
        {
            StatusTitle = "Reading firmware information of the BRADEDEX device";
            FirmwareListItems = new List<FirmwareListItem>();
            ShowProgress = true;
            ProgressBarRunning = true;
        }

        public void Start()
        {
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += ReadFirmwareInformation;
            backgroundWorker.RunWorkerAsync();
        }

        void ReadFirmwareInformation(object sender, DoWorkEventArgs e)
        {
            // The two listed device types are exempt; any other type with ActiveFlight set stops
            // here, before any package is read.
            if (Device.DeviceInfoBefore.DeviceType != DeviceType.BRADEDEX_M3_OLR &&
                Device.DeviceInfoBefore.DeviceType != DeviceType.BRADEDEX_M3_CHICKENTRACKER &&
                Device.DeviceInfoBefore.ActiveFlight)
            {
                ProgressBarRunning = false;
                StatusError = "Updating during an active race or training is not possible.";
                FireRestartEvent("");
                return; 
            }


            try
            {
                // A fresh BradedexM3 is used, so the temporary files it extracts are tracked only
                // by this local instance.
                var bradedex = new BradedexM3();
                Firmwares = bradedex.GetDownloadableFiles(Device.FirmwarePath, Device);

                if (Firmwares.Length > 0)
                {
                    foreach (Firmware firmware in Firmwares)
                    {
                        var item = new FirmwareListItem
                        {
                            Text = firmware.Comment,
                        };

                        // Reset rule: when both the minimum and the maximum are non-zero, reset
                        // only if the device version lies inside that inclusive range; if either
                        // bound is 0, always reset. Example: bounds 2.1 and 2.3 reset a device at
                        // 2.2 but not one at 2.4.
                        if (firmware.FactoryReset)
                        {
                            if (firmware.FactoryResetMinimumVersion != 0 && firmware.FactoryResetMaximumVersion != 0)
                            {
                                if (Device.DeviceInfoBefore.VersionForFirmwareCompare >= firmware.FactoryResetMinimumVersion && Device.DeviceInfoBefore.VersionForFirmwareCompare <= firmware.FactoryResetMaximumVersion)
                                {
                                    item.ShouldReset = true;
                                }
                            }
                            else
                            {
                                item.ShouldReset = true;
                            }
                        }
                        FirmwareListItems.Add(item);
                    }

                    ShowProgress = false;
                    ShowResult = true;
                    StatusInformation = "Please select a version and click on next:";
                    FireLoadedEvent("");
                }
                else
                {
                    ProgressBarRunning = false;
                    StatusError = "There is no update available";
                    FireRestartEvent("");
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.Message);
                ProgressBarRunning = false;
                // Any exception, including one from parsing the package index, shows this generic
                // message instead of the exception text.
                StatusError = "No update available. Please check your internet connection and restart the application";
                FireRestartEvent("");
            }
        }
    }
}
