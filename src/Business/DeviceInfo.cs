/*
 * Decodes the data bytes of a device-information reply into read-only strings, an active-flight
 * flag and a device type. The version properties then combine those strings for display and
 * comparison. The parameterless constructor leaves every field at its default, so the derived
 * strings are built from empty parts until a reply is decoded.
 */
using System;
using System.Text;

namespace Client.Business
{
    public class DeviceInfo
    {
        private String _versionMajor;
        private String _versionMinor;
        private String _versionTest;
        private String _versionConfiguration;
        private String _serialnumber;
        private String _hardwareVersion;
        private String _country;
        private Boolean _activeFlight;
        private DeviceType _deviceType;

        public DeviceType DeviceType
        {
            get => _deviceType;
            set => _deviceType = value;
        }
        public String VersionMajor
        {
            get => _versionMajor;
        }
        /// <summary>
        /// Joins major and minor as text, for example "3.12", before conversion, so the
        /// configuration and test parts take no part in comparisons.
        /// </summary>
        public Double VersionForFirmwareCompare
        {
            get => Legacy.Firmware.String2Double(VersionMajor + "." + VersionMinor);
        }
        public String VersionMinor
        {
            get => _versionMinor;
        }
        public String VersionTest
        {
            get => _versionTest;
        }
        public String VersionConfiguration
        {
            get => _versionConfiguration;
        }
        /// <summary>
        /// Major 3, minor 12 and test "b" give "3.12b". VersionComplete adds "." and the
        /// configuration, for example "3.12b.7".
        /// </summary>
        public String VersionPretty
        {
            get => VersionMajor + "." + VersionMinor + VersionTest;
        }
        public String VersionComplete
        {
            get => VersionMajor + "." + VersionMinor + VersionTest + "." + VersionConfiguration;
        }
        public String Serialnumber
        {
            get => _serialnumber;
        }
        public String HardwareVersion
        {
            get => _hardwareVersion;
        }
        public String Country
        {
            get => _country;
        }
        public Boolean ActiveFlight
        {
            get => _activeFlight;
        }
        public String DeviceName
        {
            get
            {
                switch (_deviceType)
                {
                    case DeviceType.BRADEDEX_M2:
                        return "BRADEDEX M2";
                    case DeviceType.BRADEDEX_M3:
                        return "BRADEDEX M3";
                    case DeviceType.BRADEDEX_M3_OLR:
                        return "BRADEDEX M3 OneLoftRace";
                    case DeviceType.BRADEDEX_M3_CHICKENTRACKER:
                        return "BRADEDEX M3 ChickenTracker";
                    // Reached only for values outside the four declared DeviceType members.
                    default:
                        return "Unknown device";
                }
            }
        }

        public DeviceInfo()
        {

        }

        /// <summary>
        /// Needs at least 18 bytes. An unlisted type byte keeps the default DeviceType, which is
        /// BRADEDEX_M2.
        /// </summary>
        public DeviceInfo(byte[] data)
        {
            // Byte 0x01 holds the type: 0x12 or 0x13 means M3, and 0x18 or 0x19 means M2.
            switch (data[0x01])
            {
                case 0x12:
                case 0x13:
                    _deviceType = DeviceType.BRADEDEX_M3;
                    break;
                case 0x18:
                case 0x19:
                    _deviceType = DeviceType.BRADEDEX_M2;
                    break;
                default:
                    break;
            }
            // Bytes 0x02 to 0x07 hold the serial number as six ASCII characters.
            _serialnumber = Encoding.ASCII.GetString(data, 0x02, 6);
            _versionMajor = data[0x08].ToString();
            _versionMinor = data[0x09].ToString();
            // The 16-bit configuration at 0x0A to 0x0B is read in the machine's byte order by
            // BitConverter and shown as a decimal number.
            _versionConfiguration = BitConverter.ToUInt16(data, 0x0A).ToString();
            _versionTest = Encoding.ASCII.GetString(data, 0X0C, 1);
            // The hardware byte is shown as two hex digits with a dot after the first. For
            // example, 0x21 gives "2.1".
            _hardwareVersion = BitConverter.ToString(data, 0x0D, 1).Insert(1, ".");
            _country = Encoding.ASCII.GetString(data, 0x0E, 2);

            // Either of the two lowest bits of byte 0x10 marks an active flight.
            if ((data[0x10] & 0x01) != 0 || (data[0x10] & 0x02) != 0)
            {
                _activeFlight = true;
            }

            // Byte 0x11 refines only an M3: 0x01 gives OneLoftRace and 0x02 gives ChickenTracker.
            // Other values keep the plain M3.
            if (_deviceType == DeviceType.BRADEDEX_M3 && data[0x11] != 0x00)
            {
                switch (data[0x11])
                {
                    case 0x01:
                        _deviceType = DeviceType.BRADEDEX_M3_OLR;
                        break;
                    case 0x02:
                        _deviceType = DeviceType.BRADEDEX_M3_CHICKENTRACKER;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
