/*
 * Checks four product deployments for updates and downloads those that have one before the next
 * step begins. On a BackgroundWorker thread each product's DeploymentClient is checked in list
 * order. Products that report an update are counted in UpdateCounter and started only after the
 * loop, and each completion decrements the counter so that the last download to finish raises
 * NextEvent. When no product has an update, the final loop iteration raises NextEvent itself, with
 * a message chosen by the last product's result.
 */
using Client.Legacy;
using Client.Models;
using Client.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Client.ViewModels
{
    public class DownloadViewModel : BaseViewModel
    {
        /// <summary>
        /// Number of downloads still running. It reaches its full value before any download starts,
        /// so a quick completion cannot bring it to zero early.
        /// </summary>
        private int UpdateCounter;
        private List<Deployment> Deployments;

        public DownloadViewModel(Window view) : base(view)
        {
            Deployments = new List<Deployment>();
            Deployments.Add(new Deployment { DownloadProductName = "BRADEDEX_M3" });
            Deployments.Add(new Deployment { DownloadProductName = "BRADEDEX_M3_OLR" });
            Deployments.Add(new Deployment { DownloadProductName = "BRADEDEX_M2" });
            Deployments.Add(new Deployment { DownloadProductName = "BRADEDEX_M3_CHICKENTRACKER" });
            StatusTitle = "Contacting release.vendor.example to get the latest software";
            ProgressBarRunning = true;
        }

        public void Start()
        {
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += DeploymentClientUpdate;
            backgroundWorker.RunWorkerAsync();
        }

        void DeploymentClientUpdate(object sender, DoWorkEventArgs e)
        {
            UpdateCounter = 0;
            var updateClients = new List<DeploymentClient>();
            for (int i = 0; i < Deployments.Count; i++)
            {
                // The product name is lower-cased for the client and upper-cased for the firmware
                // directory, so neither depends on the casing used in the list.
                var depClient = new DeploymentClient(Deployments[i].DownloadProductName.ToLower(), Settings.Default.DownloadServer, Business.Helper.GetProductDir(), Business.Helper.GetFirmwareDir(Deployments[i].DownloadProductName.ToUpper()));


                switch (depClient.Check_Updates())
                {
                    case DeploymentClient.returnvalues.CONNECTION_ERROR:
                    case DeploymentClient.returnvalues.FILE_NOT_FOUND:
                    case DeploymentClient.returnvalues.GENERAL_ERROR:
                        // When nothing is pending, only the last product's result picks the
                        // message: errors on the first three products and no update on the last
                        // still report the synchronization as finished.
                        if (i == Deployments.Count - 1 && UpdateCounter == 0)
                        {
                            //No Update availible and server not available, continue with program
                            StatusInformation = "Could not connect to release server";
                            NextButtonEnabled = true;
                            ProgressBarRunning = false;
                            FireNextEvent("");
                        }
                        break;
                    case DeploymentClient.returnvalues.NO_UPDATE_AVAILABLE:
                        if (i == Deployments.Count - 1 && UpdateCounter == 0)
                        {
                            //continue with program
                            StatusInformation = "Synchronizing with www.vendor.example finished";
                            NextButtonEnabled = true;
                            ProgressBarRunning = false;
                            FireNextEvent("");
                        }
                        break;
                    case DeploymentClient.returnvalues.UPDATE_AVAILABLE:
                        StatusInformation = "Synchronizing with www.vendor.example";
                        UpdateCounter++;
                        updateClients.Add(depClient);
                        break;
                    default:
                        break;
                }
            }
            foreach (var depClient in updateClients)
            {
                depClient.UpdateComplete += DeploymentClientUpdateComplete;
                // The handler is attached before the download starts, so no completion can be
                // missed.
                depClient.UpdateAsync(false);
            }
        }

        void DeploymentClientUpdateComplete(object sender, EventArgs e)
        {
            // Interlocked keeps the count correct if completions arrive on different threads.
            // Example: two updates start the count at 2; the first completion leaves 1, and the
            // second reaches 0 and raises NextEvent.
            if (Interlocked.Decrement(ref UpdateCounter) == 0)
            {
                //continue with program
                StatusInformation = "Synchronizing with www.vendor.example finished";
                NextButtonEnabled = true;
                ProgressBarRunning = false;
                FireNextEvent("");
            }
        }
    }
}
