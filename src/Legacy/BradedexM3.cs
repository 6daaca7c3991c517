/*
 * Picks the firmware files in a device's update package that apply to the connected device,
 * extracts them into a temporary directory, checks their hashes and returns them as an array of
 * Firmware records. GetDownloadableFiles reads the package's index.xml and selects country entries
 * by the device's country, or the "XX" entries when no entry names that country. It then filters
 * by an optional serial list and runs one of two version-check paths, chosen by VersionTest.
 * Accepted files stay on disk, and their full paths are kept in _ao_firmware. DeleteTemporaryFiles
 * walks that array, so it must be called on the same instance after GetDownloadableFiles.
 */
using System;
using BRADEDEX.Compression;
using BRADEDEX.UpdateInfo;
using System.Linq;
using Client.Business;
using Client.Models;

namespace Client.Legacy
{
    public class BradedexM3
    {
        /// <summary>
        /// Temporary directory fixed at construction; every extracted file, index.xml included, is
        /// read from and deleted under this path.
        /// </summary>
        string _s_tmpdir = Helper.GetTmpDir();
        /// <summary>
        /// Result of the most recent GetDownloadableFiles call, shared with DeleteTemporaryFiles;
        /// once a new call resets it, files extracted by an earlier call are no longer tracked.
        /// </summary>
        Firmware[] _ao_firmware = new Firmware[0];

        /// <summary>
        /// Returns an empty array when index.xml cannot be extracted or deserialized, or when no
        /// country entry matches. Files that fail extraction or the hash check are skipped with a
        /// console message rather than failing the call. Exceptions from parsing version strings
        /// reach the caller after index.xml is deleted.
        /// </summary>
        public Firmware[] GetDownloadableFiles(string FirmwareFile, Device Device)
        {
            // Reset so that a repeated call on the same instance does not append to the previous
            // result.
            _ao_firmware = new Firmware[0];
            // Opens the device's firmware package; the reads that follow expect extracted entries
            // under _s_tmpdir.
            Zipper zipper = new Zipper(Device.FirmwarePackagePath, _s_tmpdir);

            try
            {
                if (zipper.UnCompressFile("index.xml"))
                {
                    // UpdateInfo einlesen
                    UpdateInfo updateInfo = UpdateInfo.DeSerialize(_s_tmpdir + "\\index.xml");

                    // A null deserialization result is treated like a missing index and yields the
                    // empty array.
                    if (updateInfo != null)
                    {
                        Console.WriteLine(string.Format("\nFileversion: {0:d}\t Relesedate: {1:d}", updateInfo.Fileversion, updateInfo.Releasedate));
                        Console.WriteLine("Enthaltene Vesrionen:\n");

                        // True when at least one entry names the device's country; in that case
                        // the generic "XX" entries are ignored, otherwise they are used. Example:
                        // a device in "DE" with entries "DE" and "XX" processes only "DE", and
                        // with entries "FR" and "XX" it processes only "XX".
                        bool haveSpecificCountry = updateInfo.Country.Where(x => x.Name == Device.DeviceInfoBefore.Country).Count() > 0;

                        // Every matching entry is processed, so two entries that both name the
                        // device's country each contribute files.
                        foreach (Country country in updateInfo.Country)
                        {
                            //ist es mein Land or should this file fit for all devices?
                            if (country.Name == Device.DeviceInfoBefore.Country || (!haveSpecificCountry && country.Name == "XX"))
                            {
                                // A null or empty serial list admits every device; otherwise the
                                // device's serial number must be listed.
                                if (country.SpecificSerials == null || country.SpecificSerials.Count == 0 || country.SpecificSerials.Contains(Device.DeviceInfoBefore.Serialnumber))
                                {
                                    // A VersionTest of exactly one space selects the numeric
                                    // comparison path below; any other value selects the path that
                                    // compares hardware only.
                                    if (Device.DeviceInfoBefore.VersionTest == " ")
                                    {
                                        // Packs major, minor and configuration into one integer by
                                        // left-padding each part to three digits. For example, 2,
                                        // 15 and 7 give "002015007", i.e. 2015007, so integer
                                        // order matches version order as long as each part stays
                                        // within three digits.
                                        int currentSoftwareVersion = Convert.ToInt32(Device.DeviceInfoBefore.VersionMajor.PadLeft(3, '0') + Device.DeviceInfoBefore.VersionMinor.PadLeft(3, '0') + Device.DeviceInfoBefore.VersionConfiguration.PadLeft(3, '0'));
                                        // Removes the dots, so hardware "1.2" becomes 12; a value
                                        // that is not made of digits and dots throws here.
                                        int currentHardwareVersion = Convert.ToInt32(Device.DeviceInfoBefore.HardwareVersion.Replace(".",""));

                                        // Each software entry of the country is checked on its
                                        // own, so one country can contribute several versions.
                                        for (int iSoft = 0; iSoft < country.Software.Count; iSoft++)
                                        {
                                            // Version is expected as major.minor and Configuration
                                            // as a single number, so the split yields three parts:
                                            // "2.15" and "7" give 2015007 on the next line, packed
                                            // the same way as the device version.
                                            string[] sversion = (country.Software[iSoft].Version + "." + country.Software[iSoft].Configuration).Split('.');
                                            int availableSoftwareVersion = Convert.ToInt32(sversion[0].PadLeft(3, '0') + sversion[1].PadLeft(3, '0') + sversion[2].PadLeft(3, '0'));
                                            // Unlike the device's hardware string, this value is
                                            // converted as it is, so it must be written without
                                            // dots to parse.
                                            int requiredHardwareVersion = Convert.ToInt32(country.Software[iSoft].Hardwareversion);

                                            string[] requiredSoftwareVersions;
                                            try
                                            {
                                                // The minimum of the first firmware entry applies to
                                                // the whole software entry.
                                                requiredSoftwareVersions = country.Software[iSoft].Firmware[0].MinimumRequiredVersion.Split('.');
                                            }
                                            catch
                                            {
                                                // An empty firmware list or a missing minimum ends
                                                // up here and means no minimum (0.0.0); a minimum
                                                // with fewer than three parts still fails on the
                                                // packing line below.
                                                requiredSoftwareVersions = new[] { "0", "0", "0" };
                                            }

                                            // Packed like the other versions: "1.2.0" becomes
                                            // 1002000.
                                            int requiredSoftwareVersion = Convert.ToInt32(requiredSoftwareVersions[0].PadLeft(3, '0') + requiredSoftwareVersions[1].PadLeft(3, '0') + requiredSoftwareVersions[2].PadLeft(3, '0'));

                                            // The checks run in this order, and the first one that
                                            // fails rejects the whole software entry: hardware too
                                            // low, then device software below the minimum, then an
                                            // entry that is not newer. An entry that is not newer
                                            // passes only when the country allows downgrades or
                                            // the entry has non-blank Testversion text.
                                            if (requiredHardwareVersion > currentHardwareVersion)
                                            {
                                                Console.WriteLine("No update with this hardware possible! (requiredHardwareVersion > currentHardwareVersion)");
                                            }
                                            else if (requiredSoftwareVersion > currentSoftwareVersion)
                                            {
                                                Console.WriteLine("No update with this hardware possible! (minimalSoftwareVersion > currentSoftwareVersion)");
                                            }
                                            else if (availableSoftwareVersion <= currentSoftwareVersion && !country.DowngradeAllowed && country.Software[iSoft].Testversion.Trim(' ') == "")
                                            {
                                                Console.WriteLine("No update with this hardware possible! (availableSoftwareVersion < currentSoftwareVersion)");
                                            }
                                            else
                                            {
                                                //No Special Reset -- > use old update logic where factoryreset is allways done
                                                for (int iFile = 0; iFile < country.Software[iSoft].Firmware.Count; iFile++)
                                                {
                                                    // Each firmware file is extracted on its own, so one
                                                    // missing file does not stop the other files of the
                                                    // same entry.
                                                    if (zipper.UnCompressFile(country.Software[iSoft].Firmware[iFile].Name))
                                                    {
                                                        // The computed hash must equal the expected MD5
                                                        // after that value is upper-cased, so the expected
                                                        // hash may be written in either case.
                                                        if (FileHasher.GetMD5Hash(_s_tmpdir + "\\" + country.Software[iSoft].Firmware[iFile].Name) == country.Software[iSoft].Firmware[iFile].MD5.ToUpper())
                                                        {
                                                            // Grows the array by one for each accepted file, so
                                                            // the result follows country, software and file
                                                            // order in index.xml.
                                                            Array.Resize(ref _ao_firmware, _ao_firmware.Length + 1);
                                                            _ao_firmware[_ao_firmware.Length - 1] = new Firmware();

                                                            // Stores the full extracted path, which
                                                            // DeleteTemporaryFiles deletes later.
                                                            _ao_firmware[_ao_firmware.Length - 1].Name = _s_tmpdir + "\\" + country.Software[iSoft].Firmware[iFile].Name;
                                                            _ao_firmware[_ao_firmware.Length - 1].Language = country.Software[iSoft].Firmware[iFile].Language;
                                                            _ao_firmware[_ao_firmware.Length - 1].MD5 = country.Software[iSoft].Firmware[iFile].MD5;
                                                            _ao_firmware[_ao_firmware.Length - 1].Comment = country.Software[iSoft].Firmware[iFile].Comment;

                                                            // Factory-reset settings come from the software
                                                            // entry, so every file of one entry carries the same
                                                            // values.
                                                            _ao_firmware[_ao_firmware.Length - 1].FactoryReset = country.Software[iSoft].FactoryReset.DoReset;
                                                            _ao_firmware[_ao_firmware.Length - 1].FactoryResetMinimumVersion = Firmware.String2Double(country.Software[iSoft].FactoryReset.MinimumRequiredVersion);
                                                            _ao_firmware[_ao_firmware.Length - 1].FactoryResetMaximumVersion = Firmware.String2Double(country.Software[iSoft].FactoryReset.MaximumRequiredVersion);
                                                            _ao_firmware[_ao_firmware.Length - 1].MinimumRequiredVersion = country.Software[iSoft].Firmware[iFile].MinimumRequiredVersion;
                                                            _ao_firmware[_ao_firmware.Length - 1].WithCost = country.Software[iSoft].Firmware[iFile].WithCost;
                                                        }
                                                        else
                                                        {
                                                            Console.WriteLine("File is corrupt!");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Console.WriteLine("File not found!");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Client.Models.Version cSoftware = new Client.Models.Version(Device.DeviceInfoBefore.VersionMajor, Device.DeviceInfoBefore.VersionMinor);
                                        // Hardware "1.2" parses to major 1 and minor 2, giving a
                                        // RealVersion of 1.02.
                                        Client.Models.Version cHardware = new Client.Models.Version(Device.DeviceInfoBefore.HardwareVersion);

                                        for (int iSoft = 0; iSoft < country.Software.Count; iSoft++)
                                        {
                                            Client.Models.Version aSoftware = new Client.Models.Version(country.Software[iSoft].Version);
                                            Client.Models.Version aHardware = new Client.Models.Version(country.Software[iSoft].Hardwareversion);
                                            try
                                            {
                                                Client.Models.Version aMinSoftware = new Client.Models.Version(country.Software[iSoft].Firmware[0].MinimumRequiredVersion);
                                            }
                                            catch
                                            {
                                            }

                                            // This is the only check on this path: software and
                                            // minimum versions are not compared here. Traced:
                                            // device hardware "1.2" gives 1.02 × 10 = 10.2, so a
                                            // Hardwareversion of "10" (10.0) passes and "12"
                                            // (12.0) is rejected.
                                            if (aHardware.RealVersion > (cHardware.RealVersion * 10))
                                            {
                                                Console.WriteLine("No update with this hardware possible!");
                                            }
                                            else
                                            {
                                                Console.WriteLine(country.Software[iSoft].Testversion);
                                                // Same extraction, hash check and record building as
                                                // in the first path.
                                                for (int iFile = 0; iFile < country.Software[iSoft].Firmware.Count; iFile++)
                                                {
                                                    if (zipper.UnCompressFile(country.Software[iSoft].Firmware[iFile].Name))
                                                    {
                                                        if (FileHasher.GetMD5Hash(_s_tmpdir + "\\" + country.Software[iSoft].Firmware[iFile].Name) == country.Software[iSoft].Firmware[iFile].MD5.ToUpper())
                                                        {
                                                            Array.Resize(ref _ao_firmware, _ao_firmware.Length + 1);
                                                            _ao_firmware[_ao_firmware.Length - 1] = new Firmware();

                                                            _ao_firmware[_ao_firmware.Length - 1].Name = _s_tmpdir + "\\" + country.Software[iSoft].Firmware[iFile].Name;
                                                            _ao_firmware[_ao_firmware.Length - 1].Language = country.Software[iSoft].Firmware[iFile].Language;
                                                            _ao_firmware[_ao_firmware.Length - 1].MD5 = country.Software[iSoft].Firmware[iFile].MD5;
                                                            _ao_firmware[_ao_firmware.Length - 1].Comment = country.Software[iSoft].Firmware[iFile].Comment;

                                                            _ao_firmware[_ao_firmware.Length - 1].FactoryReset = country.Software[iSoft].FactoryReset.DoReset;
                                                            _ao_firmware[_ao_firmware.Length - 1].FactoryResetMinimumVersion = Firmware.String2Double(country.Software[iSoft].FactoryReset.MinimumRequiredVersion);
                                                            _ao_firmware[_ao_firmware.Length - 1].FactoryResetMaximumVersion = Firmware.String2Double(country.Software[iSoft].FactoryReset.MaximumRequiredVersion);
                                                            _ao_firmware[_ao_firmware.Length - 1].MinimumRequiredVersion = country.Software[iSoft].Firmware[iFile].MinimumRequiredVersion;
                                                            _ao_firmware[_ao_firmware.Length - 1].WithCost = country.Software[iSoft].Firmware[iFile].WithCost;
                                                        }
                                                        else
                                                        {
                                                            Console.WriteLine("File is corrupt!");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Console.WriteLine("File not found!");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // DeviceFirmwareViewModel treats an empty array as no update being available.
                return _ao_firmware;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // Runs on both success and failure, so index.xml is removed after every call while
                // the extracted firmware files stay for the caller.
                System.IO.File.Delete(_s_tmpdir + "\\index.xml");
            }
        }

        /// <summary>
        /// Deletes every file recorded by the last GetDownloadableFiles call, plus index.xml.
        /// Returns false on the first failure, which leaves any later files in place.
        /// </summary>
        public Boolean DeleteTemporaryFiles()
        {
            try
            {
                for (int i = 0; i < _ao_firmware.Length; i++)
                {
                    System.IO.File.Delete(_ao_firmware[i].Name);
                }

                // File.Delete does not throw for a missing file, so this step succeeds even though
                // the finally block above usually removed index.xml already.
                System.IO.File.Delete(_s_tmpdir + "\\index.xml");

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
