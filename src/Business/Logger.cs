/*
 * Writes timestamped lines to a local log file per day, and reports the start and end of a
 * firmware update to a remote logging service through HttpLogging. Device.FlashDevice calls
 * UpdateStart before sending anything and UpdateFinished after the device has been read again.
 * Both calls describe the device with the DeviceInfo taken before flashing and pass the user's
 * Credentials field by field.
 */
using Client.Legacy;
using System;
using System.IO;

namespace Client.Business
{
    public static class Logger
    {
        public static void Information(String text)
        {
            Write(text, Client.Enums.LogType.Inforamtion);
        }
        public static void Warning(String text)
        {
            Write(text, Client.Enums.LogType.Warning);
        }
        public static void Error(String text)
        {
            Write(text, Client.Enums.LogType.Error);
        }

        /// <summary>
        /// The serial number is ignored. The name comes from the enum with spaces, so
        /// BRADEDEX_M3_OLR becomes "BRADEDEX M3 OLR".
        /// </summary>
        private static String GetProductNameBySerialnumber(String serialnumber, DeviceInfo deviceInfo)
        {
            return Enum.GetName(typeof(DeviceType), deviceInfo.DeviceType).Replace("_", " ");
        }


        /// <summary>
        /// Send start to logging
        /// </summary>
        public static void UpdateStart(DeviceInfo deviceInfoBefore, String newFirmwareVersion, Credentials credentials)
        {
            // A new HttpLogging instance is created for every report.
            HttpLogging httpLogging = new HttpLogging("bradedex", "bradedex");
            // new_firmware receives the caller's text, which Device supplies as FirmwareComment.
            // old_firmware is the full version string read before the flash, and the type is
            // always "free".
            httpLogging.send_start_log(
                    client: "BRADEDEX M3 Download " + Client.Business.Helper.GetAppVersion(),
                    product: GetProductNameBySerialnumber(deviceInfoBefore.Serialnumber, deviceInfoBefore),
                    serialnumber: deviceInfoBefore.Serialnumber,
                    old_firmware: deviceInfoBefore.VersionComplete,
                    new_firmware: newFirmwareVersion,
                    hardwareversion: deviceInfoBefore.HardwareVersion,
                    country: deviceInfoBefore.Country,
                    type: "free",
                    FancierFirstName: credentials.FancierFirstname,
                    FancierSecondName: credentials.FancierLastname,
                    Street: credentials.Street,
                    ZIP: credentials.Zipcode,
                    City: credentials.City,
                    Email: credentials.Email,
                    ClubName: credentials.ClubName,
                    ClubNumber: credentials.ClubNumber
                );
        }


        /// <summary>
        /// Send finished to logging
        /// </summary>
        public static void UpdateFinished(DeviceInfo deviceInfoBefore, String newFirmwareVersion, Credentials credentials)
        {
            HttpLogging httpLogging = new HttpLogging("bradedex", "bradedex");
            // The fields match the start report, so this report also carries the version read
            // before the flash, not DeviceInfoAfter.
            httpLogging.send_finished_log(
                    client: "BRADEDEX M3 Download " + Client.Business.Helper.GetAppVersion(),
                    product: GetProductNameBySerialnumber(deviceInfoBefore.Serialnumber, deviceInfoBefore),
                    serialnumber: deviceInfoBefore.Serialnumber,
                    old_firmware: deviceInfoBefore.VersionComplete,
                    new_firmware: newFirmwareVersion,
                    hardwareversion: deviceInfoBefore.HardwareVersion,
                    country: deviceInfoBefore.Country,
                    type: "free",
                    FancierFirstName: credentials.FancierFirstname,
                    FancierSecondName: credentials.FancierLastname,
                    Street: credentials.Street,
                    ZIP: credentials.Zipcode,
                    City: credentials.City,
                    Email: credentials.Email,
                    ClubName: credentials.ClubName,
                    ClubNumber: credentials.ClubNumber
                );
        }

        /// <summary>
        /// Write message to local log file
        /// </summary>
        private static void Write(String text, Client.Enums.LogType logType)
        {
            // Prepare directory
            String directory = Helper.GetLogDir();
            // Windows file APIs accept '/' as well as '\' between path parts.
            char pathSeparator = '/';

            // Write log 
            using (StreamWriter streamWriter = new StreamWriter(directory + pathSeparator + DateTime.Now.ToString("yyyy-MM-dd") + Properties.Settings.Default.LogFileExtension, true))
            {
                // The LogType is written by its member name between the timestamp and the text.
                streamWriter.WriteLine("{0} | {1} | {2}", DateTime.Now, logType, text);
            }
        }
    }
}
