using BRADEDEX.Communication;
using Client.Business;
using Client.Properties;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Client.Tests
{
    public class DeviceTests : IDisposable
    {
        private readonly TestServer _logServer = new TestServer();
        /// <summary>
        /// USB\, then the configured PNPDeviceID, then an instance part.
        /// </summary>
        private static readonly string PnpDeviceId = @"USB\" + Settings.Default.PNPDeviceID + @"\5&1A2B3C";
        private readonly StandInClock _clock = StandInClock.Attach(7, PnpDeviceId, Identity());

        public DeviceTests()
        {
            _logServer.Answer = body => body.Contains("&act=start") ? "start=true" : "finished=true";
            Settings.Default["LoggingServer"] = _logServer.Url + "/interface.php";
        }

        public void Dispose()
        {
            StandInClock.Detach(7);
            // Port 8 is attached only by the flash test; both are detached so the next test starts
            // with no clock.
            StandInClock.Detach(8);
            _logServer.Dispose();
        }

        /// <summary>
        /// The data of the clock's info reply: byte 0 the status, then the fields DeviceInfo reads.
        /// </summary>
        internal static byte[] Identity(byte type = 0x12, string serial = "123456", byte major = 3, byte minor = 1, ushort configuration = 7,
            char test = ' ', byte hardware = 0x21, string country = "DE", byte flight = 0x00, byte variant = 0x00)
        {
            // Layout: status, type, six ASCII serial digits, major, minor, configuration low byte
            // then high byte, test char, hardware, two ASCII country letters, flight, variant.
            // With the defaults that is 18 bytes, and configuration 7 becomes 0x07, 0x00.
            return new byte[] { 0x00, type }
                .Concat(Encoding.ASCII.GetBytes(serial))
                .Concat(new byte[] { major, minor, (byte)(configuration & 0xFF), (byte)(configuration >> 8), (byte)test, hardware })
                .Concat(Encoding.ASCII.GetBytes(country))
                .Concat(new byte[] { flight, variant })
                .ToArray();
        }

        [Fact]
        public void FindDeviceSetsThePortOfTheAttachedClock()
        {
            Device device = new Device();

            device.FindDevice();

            Assert.Equal("COM7", device.Port);
        }

        [Fact]
        public void GetDeviceInfoReadsTheClocksIdentity()
        {
            Device device = new Device { Port = "COM7" };

            device.GetDeviceInfo();

            // Type 0x12 with variant 0 is read as this name.
            Assert.Equal("BRADEDEX M3", device.DeviceInfoBefore.DeviceName);
            Assert.Equal("123456", device.DeviceInfoBefore.Serialnumber);
            // Major.minor is followed by the test char, here a space, hence the trailing blank.
            Assert.Equal("3.1 ", device.DeviceInfoBefore.VersionPretty);
            // Hardware byte 0x21 reads as 2.1, one hex digit per part.
            Assert.Equal("2.1", device.DeviceInfoBefore.HardwareVersion);
            Assert.Equal("DE", device.DeviceInfoBefore.Country);
            Assert.False(device.DeviceInfoBefore.ActiveFlight);
        }

        [Fact]
        public void FlashDeviceSendsTheFirmwareLogsAndResets()
        {
            byte[] firmware = new byte[300];
            new Random(1).NextBytes(firmware);
            string firmwarePath = Path.Combine(_logServer.Root, "firmware.bin");
            File.WriteAllBytes(firmwarePath, firmware);
            // FirmwareComment becomes the nfw field of the log posts.
            Device device = new Device { Port = "COM7", FirmwarePath = firmwarePath, FirmwareComment = "3.2" };
            device.Credentials.ClubName = "Wings & Co";
            device.GetDeviceInfo();
            device.PropertyChanged += (sender, e) =>
            {
                // The clock comes back from its factory reset at another port.
                if (e.PropertyName == "Found" && !device.Found && _clock.Resets.Count > 0)
                {
                    StandInClock.Detach(7);
                    StandInClock.Attach(8, PnpDeviceId, Identity());
                }
            };

            device.FlashDevice(true);

            Assert.Equal(firmware, _clock.Image);
            Assert.Equal(new byte[] { (byte)DeviceResetType.DefaultFactoryReset }, _clock.Resets);
            Assert.Equal("COM8", device.Port);
            Assert.Equal("123456", device.DeviceInfoAfter.Serialnumber);
            // Exactly two log posts, start before finished.
            Assert.Equal(new[] { "start", "finished" }, _logServer.Posts.Select(post => post.Split('&').Single(field => field.StartsWith("act=")).Substring(4)));
            // ofw is the old full version: 3.1, then the space test char form-encoded as +, then
            // configuration 7.
            Assert.All(_logServer.Posts, post => Assert.Contains("&snr=123456&ofw=3.1+.7&nfw=3.2&hwv=2.1&cnt=DE", post));
            // The club name is form-encoded, with spaces as + and & as %26, so it cannot split the
            // fields.
            Assert.All(_logServer.Posts, post => Assert.Contains("&club=Wings+%26+Co&", post));
        }

        [Fact]
        public void FlashDeviceRefusesAnEmptyFirmware()
        {
            string firmwarePath = Path.Combine(_logServer.Root, "empty.bin");
            File.WriteAllBytes(firmwarePath, new byte[0]);
            Device device = new Device { Port = "COM7", FirmwarePath = firmwarePath };

            // An empty file is refused before anything reaches the clock.
            Exception error = Assert.Throws<Exception>(() => device.FlashDevice());

            Assert.Equal("Error: Firmware Update Initialize", error.Message);
            Assert.Empty(_clock.Image);
        }

        [Fact]
        public void CrcIsCrc16Xmodem()
        {
            // 0x31C3 is the standard CRC-16/XMODEM check value for the ASCII digits 1 to 9.
            Assert.Equal(0x31C3, Helper.CalculateCrcFromByteArray(Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
