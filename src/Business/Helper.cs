/*
 * Static helpers for the application: directory paths under the user's roaming application data,
 * each created on first request when missing; a SubArray extension; hex-to-ASCII conversion; a
 * 16-bit checksum for firmware images; version formatting; and a check of the machine's network
 * domain. Device uses the firmware directory, SubArray and the checksum while flashing. Logger
 * uses the log directory and the version string.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;

namespace Client.Business
{
    public static class Helper
    {
        public static String GetManufacturerDir()
        {
            String manufacturerPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BRADEDEX");
            if (!Directory.Exists(manufacturerPath))
            {
                Directory.CreateDirectory(manufacturerPath);
            }
            return manufacturerPath;
        }

        public static String GetProductDir()
        {
            String productDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BRADEDEX", "BRADEDEX M3 Download");
            if (!Directory.Exists(productDirectory))
            {
                Directory.CreateDirectory(productDirectory);
            }
            return productDirectory;
        }

        public static String GetLogDir()
        {
            String logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BRADEDEX", "BRADEDEX M3 Download", "logs");
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }
            return logDirectory;
        }

        /// <summary>
        /// Device passes the product name in upper case, so each device type gets its own subfolder
        /// under firmware.
        /// </summary>
        public static String GetFirmwareDir(String productName)
        {
            String firmwarePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BRADEDEX", "BRADEDEX M3 Download", "firmware", productName);

            if (!Directory.Exists(firmwarePath))
            {
                Directory.CreateDirectory(firmwarePath);
            }
            return firmwarePath;
        }

        public static String GetTmpDir()
        {
            String tmpPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BRADEDEX", "BRADEDEX M3 Download", "firmware", "tmp");
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            return tmpPath;
        }

        /// <summary>
        /// Array.Copy throws when index plus length runs past the source. Device stays in range by
        /// capping the length at the remaining bytes.
        /// </summary>
        public static T[] SubArray<T>(this T[] array, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(array, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// Each pair of hex digits becomes one character. For example, "4142" gives "AB". An
        /// odd-length input makes the final Substring throw.
        /// </summary>
        public static String ConvertHexStringToAsciiString(String hexString)
        {
            String ascii = String.Empty;

            for (int i = 0; i < hexString.Length; i += 2)
            {
                String hs = hexString.Substring(i, 2);
                ascii += Convert.ToChar(Convert.ToUInt32(hs, 16)).ToString();
            }
            return ascii;
        }

        /// <summary>
        /// This byte-wise sequence is the table-free CRC-16-CCITT update for polynomial 0x1021,
        /// started here from 0. An empty array gives 0. The result is sent low byte first by
        /// Device.
        /// </summary>
        public static UInt16 CalculateCrcFromByteArray(Byte[] byteArray)
        {
            Int32 crc = 0;

            for (int i = 0; i < byteArray.Length; i++)
            {
                crc = crc >> 8 | crc << 8;
                crc ^= byteArray[i];
                crc ^= (crc & 0xff) >> 4;
                crc ^= crc << 12;
                crc ^= (crc & 0xFF) << 5;
                // Truncating to 16 bits after each byte drops the bits that the left shifts push
                // above bit 15, which would otherwise reach the next round's right shift.
                crc = (UInt16)crc;
            }

            return (UInt16)crc;
        }

        /// <summary>
        /// GetTmpDir recreates the folder before the recursive delete, so the delete has a target.
        /// Failures are only printed.
        /// </summary>
        public static void CleanDirectories()
        {
            try
            {
                Directory.Delete(GetTmpDir(), true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public static String GetAppVersion()
        {
            String version = String.Empty;

            if (Assembly.GetExecutingAssembly().GetName().Version.Revision != 0)
            {
                version = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." +
                Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString() + "." +
                Assembly.GetExecutingAssembly().GetName().Version.Build.ToString() + "." +
                Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString();
            }
            else if (Assembly.GetExecutingAssembly().GetName().Version.Build != 0)
            {
                version = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." +
                 Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString() + "." +
                 Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();
            }
            else
            {
                version = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." +
                 Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString();
            }

            return version;
        }

        /// <summary>
        /// An exact, case-sensitive comparison of the machine's DNS domain name with a fixed value.
        /// </summary>
        public static Boolean CheckIntern()
        {
            return IPGlobalProperties.GetIPGlobalProperties().DomainName == "internal.example";
        }
    }
}
