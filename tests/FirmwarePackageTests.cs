using Client.Business;
using Client.Legacy;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Client.Tests
{
    public class FirmwarePackageTests : IDisposable
    {
        private static readonly byte[] FirmwareBytes = Encoding.ASCII.GetBytes("firmware image");
        private static readonly string FirmwareMd5 = BitConverter.ToString(MD5.Create().ComputeHash(FirmwareBytes)).Replace("-", "").ToLower();

        /// <summary>
        /// The package is written into the BRADEDEX_M3 firmware folder and deleted after each test.
        /// </summary>
        private readonly string _package = Path.Combine(Helper.GetFirmwareDir("BRADEDEX_M3"), "BRADEDEX_M3_test.zip");

        public void Dispose()
        {
            File.Delete(_package);
        }

        /// <summary>
        /// Comment repeats the version so tests can tell offered entries apart. Every entry asks
        /// for a factory reset between 3.0 and 3.1.
        /// </summary>
        private static string Software(string version, string configuration = "0", string hardware = "21", string test = "",
            string minimum = "0.0.0", string file = "m3.bin", string md5 = null, string moreFiles = "")
        {
            return "<Software><Version>" + version + "</Version><Configuration>" + configuration + "</Configuration>" +
                "<Hardwareversion>" + hardware + "</Hardwareversion><Testversion>" + test + "</Testversion>" +
                "<Firmware><Name>" + file + "</Name><Language>de</Language><MD5>" + (md5 ?? FirmwareMd5) + "</MD5><Comment>" + version + "</Comment>" +
                "<MinimumRequiredVersion>" + minimum + "</MinimumRequiredVersion><WithCost>false</WithCost></Firmware>" + moreFiles +
                "<FactoryReset><DoReset>true</DoReset><MinimumRequiredVersion>3.0</MinimumRequiredVersion><MaximumRequiredVersion>3.1</MaximumRequiredVersion></FactoryReset></Software>";
        }

        private static string Country(string name, string software, string serials = "", bool downgrade = false)
        {
            return "<Country><Name>" + name + "</Name>" + serials + software + "<DowngradeAllowed>" + downgrade.ToString().ToLower() + "</DowngradeAllowed></Country>";
        }

        /// <summary>
        /// Writes a package with the index (none when null) and every firmware file it names, and asks
        /// BradedexM3 for what suits a clock with the identity.
        /// </summary>
        private Firmware[] Offered(string countries, byte[] identity = null, bool withIndex = true)
        {
            // ZipArchiveMode.Create throws if the file already exists, so the file from the
            // previous call must go first.
            File.Delete(_package);
            using (ZipArchive zip = ZipFile.Open(_package, ZipArchiveMode.Create))
            {
                if (withIndex)
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry("index.xml").Open()))
                    {
                        writer.Write("<?xml version=\"1.0\"?><UpdateInfo><Fileversion>1.0</Fileversion><Releasedate>2026-01-01</Releasedate>" + countries + "</UpdateInfo>");
                    }
                }
                // Both files are always in the package, so a test changes only the index.
                foreach (string file in new[] { "m3.bin", "other.bin" })
                {
                    using (Stream stream = zip.CreateEntry(file).Open())
                    {
                        stream.Write(FirmwareBytes, 0, FirmwareBytes.Length);
                    }
                }
            }

            // By default the clock is from DE with serial 123456, version 3.1, configuration 7,
            // hardware 0x21 and a space as test char.
            Device device = new Device { DeviceInfoBefore = new DeviceInfo(identity ?? DeviceTests.Identity()) };
            return new BradedexM3().GetDownloadableFiles(device.FirmwarePath, device);
        }

        [Fact]
        public void NewerFirmwareIsOfferedAndExtracted()
        {
            Firmware[] offered = Offered(Country("DE", Software("3.2")));

            Firmware firmware = Assert.Single(offered);
            // Name is the path of the copy extracted into the tmp folder.
            Assert.Equal(Path.Combine(Helper.GetTmpDir(), "m3.bin"), firmware.Name.Replace('\\', '/'));
            Assert.Equal(FirmwareBytes, File.ReadAllBytes(firmware.Name));
            Assert.Equal("3.2", firmware.Comment);
            Assert.True(firmware.FactoryReset);
            Assert.Equal(3.0, firmware.FactoryResetMinimumVersion);
            // A maximum of 3.1 is read as 3.01 because the minor part counts in hundredths.
            Assert.Equal(3.01, firmware.FactoryResetMaximumVersion);
        }

        [Fact]
        public void TheDevicesOwnCountryWinsOverXX()
        {
            string countries = Country("DE", Software("3.2")) + Country("XX", Software("3.3"));

            // A DE clock gets the DE entry though XX is newer; an FR clock has no entry of its own
            // and falls back to XX.
            Assert.Equal(new[] { "3.2" }, Offered(countries).Select(f => f.Comment));
            Assert.Equal(new[] { "3.3" }, Offered(countries, DeviceTests.Identity(country: "FR")).Select(f => f.Comment));
        }

        [Fact]
        public void SpecificSerialsLimitTheEntry()
        {
            // Once serials are listed, the clock's serial 123456 must be among them.
            Assert.Empty(Offered(Country("DE", Software("3.2"), "<SpecificSerials>654321</SpecificSerials>")));
            Assert.Single(Offered(Country("DE", Software("3.2"), "<SpecificSerials>654321</SpecificSerials><SpecificSerials>123456</SpecificSerials>")));
        }

        [Fact]
        public void ReleaseVersionsNeedFittingHardwareMinimumAndANewerVersion()
        {
            // Rejected in turn: hardware 22 does not fit the clock's 2.1, minimum 3.2.0 is above
            // its 3.1, and 3.1 configuration 7 is not newer. DowngradeAllowed lets that last entry
            // through. A test-version entry is offered even though 3.0 is older.
            Assert.Empty(Offered(Country("DE", Software("3.2", hardware: "22"))));
            Assert.Empty(Offered(Country("DE", Software("3.2", minimum: "3.2.0"))));
            Assert.Empty(Offered(Country("DE", Software("3.1", configuration: "7"))));
            Assert.Single(Offered(Country("DE", Software("3.1", configuration: "7"), downgrade: true)));
            Assert.Single(Offered(Country("DE", Software("3.0", test: "B"))));
        }

        [Fact]
        public void AFileWithAnotherMd5IsSkipped()
        {
            string otherFile = "<Firmware><Name>other.bin</Name><MD5>" + FirmwareMd5 + "</MD5><Comment>other</Comment></Firmware>";

            // m3.bin is listed with an MD5 that differs from its bytes, so only other.bin is
            // offered.
            Firmware[] offered = Offered(Country("DE", Software("3.2", md5: new string('0', 32), moreFiles: otherFile)));

            Assert.Equal(new[] { "other" }, offered.Select(f => f.Comment));
        }

        [Fact]
        public void TestVersionsOnlyCheckTheHardware()
        {
            byte[] testDevice = DeviceTests.Identity(test: 'B');

            // Version is not checked: 2.0 lies below the clock's 3.1 and is still offered.
            Assert.Single(Offered(Country("DE", Software("2.0", hardware: "20")), testDevice));
            Assert.Empty(Offered(Country("DE", Software("4.0", hardware: "22")), testDevice));
        }

        [Fact]
        public void APackageWithoutIndexOffersNothing()
        {
            // A package without index.xml gives an empty result rather than an exception.
            Assert.Empty(Offered(Country("DE", Software("3.2")), withIndex: false));
        }

        [Fact]
        public void DeviceInfoParsesTheIdentityBlock()
        {
            // The variant picks OLR or CHICKENTRACKER only for the default type; type 0x18 with
            // variant 1 stays M2.
            Assert.Equal(DeviceType.BRADEDEX_M2, new DeviceInfo(DeviceTests.Identity(type: 0x18, variant: 0x01)).DeviceType);
            Assert.Equal(DeviceType.BRADEDEX_M2, new DeviceInfo(DeviceTests.Identity(type: 0x30)).DeviceType);
            Assert.Equal(DeviceType.BRADEDEX_M3, new DeviceInfo(DeviceTests.Identity(type: 0x13, variant: 0x07)).DeviceType);
            Assert.Equal(DeviceType.BRADEDEX_M3_OLR, new DeviceInfo(DeviceTests.Identity(variant: 0x01)).DeviceType);
            Assert.Equal(DeviceType.BRADEDEX_M3_CHICKENTRACKER, new DeviceInfo(DeviceTests.Identity(variant: 0x02)).DeviceType);

            // Flight bits 0x01 and 0x02 count as an active flight; 0x04 does not.
            Assert.True(new DeviceInfo(DeviceTests.Identity(flight: 0x01)).ActiveFlight);
            Assert.True(new DeviceInfo(DeviceTests.Identity(flight: 0x02)).ActiveFlight);
            Assert.False(new DeviceInfo(DeviceTests.Identity(flight: 0x04)).ActiveFlight);

            // Configuration 0x0102 is 258, sent as bytes 0x02, 0x01 and shown after 3.1B.
            DeviceInfo info = new DeviceInfo(DeviceTests.Identity(test: 'B', configuration: 0x0102));
            Assert.Equal("2.1", info.HardwareVersion);
            Assert.Equal("3.1B.258", info.VersionComplete);
            // Minor parts compare as numbers, not decimals: 1.10 gives 1.10 and 1.9 gives 1.09.
            Assert.True(new DeviceInfo(DeviceTests.Identity(major: 1, minor: 10)).VersionForFirmwareCompare > Firmware.String2Double("1.9"));
        }
    }
}
