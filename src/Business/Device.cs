/*
 * Drives one serial-connected device through discovery, information readout, firmware flashing and
 * reset, and exposes its state as properties that raise change notifications. FindDevice polls the
 * serial ports until one matches a configured PNP device ID and sets Port. Connect opens the
 * shared commanderCOM on that port. Each exchange sends a Command to address 0x80 with a code: 1
 * reads info, 2 initialises an update, 3 sends data, 4 starts the update and 0xF6 resets. A reply
 * whose first data byte is 0x00 counts as success. FlashDevice runs codes 2, 3 and 4 in that
 * order, waits for the device to reappear, then reads DeviceInfoAfter.
 */
using BRADEDEX.Communication;
using Client.Business;
using Client.Legacy;
using Client.Properties;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Threading;

namespace Client.Business
{
    public class Device : Base
    {
        /// <summary>
        /// FindDevice loops until this is true, so FlashDevice clears it before searching again
        /// after the device reboots.
        /// </summary>
        private Boolean _found;
        private Boolean _shouldReset;
        /// <summary>
        /// Holds a serial port name such as "COM5", as reported by the port search. Connect strips
        /// "COM" and parses the rest as the port number.
        /// </summary>
        private String _port;
        private Boolean _connected;
        /// <summary>
        /// A single connection shared by every operation. Each operation reconnects when it is null
        /// or not open. Close does not null it, so the IsOpen check is what triggers a reconnect.
        /// </summary>
        private CommanderCOM commanderCOM;

        private String _firmwarePath;
        private String _firmwareComment;
        /// <summary>
        /// Filled from FirmwarePath by FirmwareUpdateInitialize and then split into blocks by
        /// FirmwareUpdateSendData.
        /// </summary>
        private byte[] _firmwareData;
        private UInt16 _firmwareCrc;
        /// <summary>
        /// Percentage that FirmwareUpdateSendData only ever raises, so a stale higher value from an
        /// earlier flash suppresses updates until it is exceeded.
        /// </summary>
        private Int32 _firmwareFlashingProgress;

        private DeviceInfo _deviceInfoBefore;
        private DeviceInfo _deviceInfoAfter;

        public Boolean Found
        {
            get => _found;
            set
            {
                _found = value;
                NotifyPropertyChanged();
            }
        }
        public Boolean ShouldReset
        {
            get => _shouldReset;
            set => _shouldReset = value;
        }
        public String Port
        {
            get => _port;
            set
            {
                _port = value;
                NotifyPropertyChanged();
            }
        }
        public Boolean Connected
        {
            get => _connected;
            set
            {
                _connected = value;
                NotifyPropertyChanged();
            }
        }
        public String FirmwarePath
        {
            get => _firmwarePath;
            set
            {
                _firmwarePath = value;
                NotifyPropertyChanged();
            }
        }
        public String FirmwareComment
        {
            get => _firmwareComment;
            set
            {
                _firmwareComment = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Takes the product folder from DeviceInfoBefore's type name in upper case. For example,
        /// BRADEDEX_M3 gives folder firmware/BRADEDEX_M3 and pattern "BRADEDEX_M3*". Returns the
        /// first file GetFiles reports, or an empty string when the folder, which GetFirmwareDir
        /// creates if missing, has no match.
        /// </summary>
        public String FirmwarePackagePath
        {
            get
            {
                String productName = Enum.GetName(typeof(DeviceType), _deviceInfoBefore.DeviceType);
                String[] firmwareFile = Directory.GetFiles(Helper.GetFirmwareDir(productName.ToUpper()), productName.ToUpper() + "*");

                return (firmwareFile.Length > 0 ? firmwareFile[0] : String.Empty);
            }
        }
        public Int32 FirmwareFlashingProgress
        {
            get => _firmwareFlashingProgress;
            set
            {
                _firmwareFlashingProgress = value;
                NotifyPropertyChanged();
            }
        }
        public byte[] FirmwareData
        {
            get => _firmwareData;
            set
            {
                _firmwareData = value;
                NotifyPropertyChanged();
            }
        }
        public UInt16 FirmwareCrc
        {
            get => _firmwareCrc;
            set
            {
                _firmwareCrc = value;
                NotifyPropertyChanged();
            }
        }
        public DeviceInfo DeviceInfoBefore
        {
            get => _deviceInfoBefore;
            set
            {
                _deviceInfoBefore = value;
                NotifyPropertyChanged();
            }
        }
        public DeviceInfo DeviceInfoAfter
        {
            get => _deviceInfoAfter;
            set
            {
                _deviceInfoAfter = value;
                NotifyPropertyChanged();
            }
        }
        public Credentials Credentials { get; set; }
        public Boolean InternalSoftware
        {
            // Re-evaluated on every read through a network domain lookup in Helper.CheckIntern.
            get => Helper.CheckIntern();
        }

        /// <summary>
        /// Starts with empty DeviceInfo objects so bindings and FirmwarePackagePath have an object
        /// to read before the first readout.
        /// </summary>
        public Device()
        {
            DeviceInfoBefore = new DeviceInfo();
            DeviceInfoAfter = new DeviceInfo();
            Credentials = new Credentials();
        }

        private void Connect()
        {
            try
            {
                // "COM7" becomes 7 and is cast to a byte, and the port is opened at 115200 baud. A
                // name without a number after "COM" makes Convert.ToInt16 throw.
                commanderCOM = new CommanderCOM((byte)Convert.ToInt16(_port.Replace("COM", "")), 115200);

                if (!commanderCOM.Open())
                {
                    throw new Exception("Error: Could not connect to BRADEDEX device");
                }

                Connected = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Errors are only written to the console, so callers that close in a finally block are not
        /// interrupted by a failing close.
        /// </summary>
        private void Close()
        {
            try
            {
                if (commanderCOM != null)
                {
                    commanderCOM.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Reads the whole firmware file, computes its CRC, and announces both to the device with
        /// code 2. It must run before FirmwareUpdateSendData, which reads FirmwareData.
        /// </summary>
        private void FirmwareUpdateInitialize()
        {
            if (commanderCOM == null || !commanderCOM.IsOpen)
            {
                Connect();
            }

            Command command = new Command
            {
                StartDelemiter = Command.StartDelemiters.Instruction,
                CommandAddress = 0x80,
                CommandCode = 2
            };
            FirmwareData = File.ReadAllBytes(FirmwarePath);
            FirmwareCrc = Helper.CalculateCrcFromByteArray(FirmwareData);
            // The payload is the length as 4 bytes, low byte first, then the CRC as 2 bytes, low
            // byte first. For example, length 70000 (0x00011170) gives 70 11 01 00, and CRC 0xABCD
            // gives CD AB.
            command.CommandData = new byte[]
            {
                (byte)(FirmwareData.Length & 0x000000FF),
                (byte)(FirmwareData.Length >> 8 & 0x000000FF),
                (byte)(FirmwareData.Length >> 16 & 0x000000FF),
                (byte)(FirmwareData.Length >> 24 & 0x000000FF),
                (byte)(FirmwareCrc & 0x00FF),
                (byte)(FirmwareCrc >> 8 & 0x00FF)
            };

            // A failed send and a non-zero status byte in the reply both raise the same exception,
            // with no retry at this step.
            if (commanderCOM.SendCommand(command))
            {
                Command receivedCommand = commanderCOM.ReceiveCommand();

                if (receivedCommand == null || receivedCommand.CommandData[0] != 0x00)
                {
                    throw new Exception("Error: Firmware Update Initialize");
                }
            }
            else
            {
                throw new Exception("Error: Firmware Update Initialize");
            }
        }

        /// <summary>
        /// Sends FirmwareData in 128-byte blocks with code 3, giving each block up to three tries.
        /// The stopwatch only feeds the console message at the end.
        /// </summary>
        private void FirmwareUpdateSendData()
        {
            if (commanderCOM == null || !commanderCOM.IsOpen)
            {
                Connect();
            }

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            Command command = new Command
            {
                StartDelemiter = Command.StartDelemiters.Instruction,
                CommandAddress = 0x80,
                CommandCode = 3
            };
            bool success = true;

            // Counts blocks, not bytes: the block at byte offset i carries address i / 128, sent
            // as 4 bytes with the low byte first.
            UInt32 address = 0;

            // The loop ends early once a block has used all of its tries without success.
            for (int i = 0; i < FirmwareData.Length && success; i += 128)
            {
                // Only the last block can be shorter than 128 bytes. For example, 300 bytes give
                // blocks of 128, 128 and 44.
                Int32 restBytes = FirmwareData.Length - i;
                // success reflects the last try only, so a failure on the first try followed by a
                // success on the second leaves it true.
                for (Int32 attempt = 0; attempt < 3; attempt++)
                {
                    command.CommandData = new byte[]
                    {
                        (byte)(address & 0x000000FF),
                        (byte)(address >> 8 & 0x000000FF),
                        (byte)(address >> 16 & 0x000000FF),
                        (byte)(address >> 24 & 0x000000FF),
                    }.Concat(FirmwareData.SubArray(i, Math.Min(restBytes, 128))).ToArray();

                    if (commanderCOM.SendCommand(command))
                    {
                        Command receivedCommand = commanderCOM.ReceiveCommand();

                        if (receivedCommand != null && receivedCommand.CommandData[0] == 0x00)
                        {
                            success = true;

                            // This is the share of the file covered by the blocks before this one.
                            // For example, 1280 bytes at address 5 give 128.0 / 1280 × 5 × 100 =
                            // 50. The last block, address 9, gives 90.
                            Int32 percentage = Convert.ToInt32(Math.Round(128.0 / FirmwareData.Length * address * 100.0));
                            // Both branches leave the retry loop. The check only skips a change
                            // notification when the percentage has not grown.
                            if (percentage <= FirmwareFlashingProgress)
                                break;

                            FirmwareFlashingProgress = percentage;

                            break;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }

                // Advances once per block, however many tries the block took.
                address++;
            }

            if (!success)
            {
                throw new Exception("Error: Firmware Update Send Data");
            }

            Console.WriteLine("Flashed in " + stopwatch.Elapsed.ToString());
        }

        /// <summary>
        /// Sends code 4 to start the update and then closes the port. FlashDevice afterwards waits
        /// for the device to be found again.
        /// </summary>
        private void FirmwareUpdateStart()
        {
            if (commanderCOM == null || !commanderCOM.IsOpen)
            {
                Connect();
            }

            Command command = new Command { StartDelemiter = Command.StartDelemiters.Instruction, CommandAddress = 0x80, CommandCode = 4, CommandData = new byte[] { 0x00, 0x00 } };

            if (commanderCOM.SendCommand(command))
            {
                Command receivedCommand = commanderCOM.ReceiveCommand();

                if (receivedCommand == null || receivedCommand.CommandData[0] != 0x00)
                {
                    throw new Exception("Error: Firmware Update Start");
                }
            }
            else
            {
                throw new Exception("Error: Firmware Update Start");
            }

            commanderCOM.Close();
        }

        /// <summary>
        /// Blocks the calling thread until a matching port appears, polling once per second. It
        /// returns at once if Found is already true. After a match it still sleeps one second
        /// before returning, because the sleep follows the search inside the loop.
        /// </summary>
        public void FindDevice()
        {
            while (!Found)
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from WIN32_SerialPort");
                foreach (ManagementObject item in searcher.Get())
                {
                    // Substring match against the configured ID. The first matching port ends the
                    // search.
                    if (item.GetPropertyValue("PNPDeviceID").ToString().Contains(Settings.Default.PNPDeviceID))
                    {
                        Port = item.GetPropertyValue("DeviceID").ToString();
                        Found = true;
                        break;
                    }
                }

                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Reads device information with code 1 and stores it in DeviceInfoBefore or
        /// DeviceInfoAfter, as the flag selects. It makes up to 11 attempts, as retries counts from
        /// 10 down to 0, with two seconds between them. Setting retries to -1 ends the loop on
        /// success.
        /// </summary>
        public void GetDeviceInfo(Boolean deviceInfoBefore = true)
        {
            Int32 retries = 10;

            while (retries >= 0)
            {
                try
                {
                    if (commanderCOM == null || !commanderCOM.IsOpen)
                    {
                        Connect();
                    }

                    Command command = new Command
                    {
                        StartDelemiter = Command.StartDelemiters.Instruction,
                        CommandAddress = 0x80,
                        CommandCode = 1,
                        CommandData = new byte[]
                        {
                            0x00,
                            0x00
                        }
                    };

                    if (commanderCOM.SendCommand(command))
                    {
                        Command receivedCommand = commanderCOM.ReceiveCommand();

                        if (receivedCommand == null || receivedCommand.CommandData[0] != 0x00)
                        {
                            throw new Exception("Error: Get Device Information");
                        }
                        else
                        {
                            if (deviceInfoBefore)
                            {
                                DeviceInfoBefore = new DeviceInfo(receivedCommand.CommandData);
                            }
                            else
                            {
                                DeviceInfoAfter = new DeviceInfo(receivedCommand.CommandData);
                            }
                            retries = -1;
                        }
                    }
                    else
                    {
                        throw new Exception("Error: Could not send command to BRADEDEX device");
                    }
                }
                catch (Exception ex)
                {
                    if (retries == 0)
                    {
                        // After the last attempt only the message text is kept. The original
                        // exception type is not carried over.
                        throw new Exception(ex.Message);
                    }
                    else
                    {
                        retries--;
                        System.Threading.Thread.Sleep(2000);
                    }
                }
                finally
                {
                    // This runs after every attempt, including the successful one, so the port is
                    // closed when the method returns and each retry reconnects.
                    Close();
                }
            }
        }

        /// <summary>
        /// The start log goes out before anything is sent. If any of the three update steps throws,
        /// the port is closed but no finished log is sent and the device is not searched for again.
        /// </summary>
        public void FlashDevice(Boolean resetAfterFlash = false)
        {
            Logger.UpdateStart(DeviceInfoBefore, FirmwareComment, Credentials);

            try
            {
                FirmwareUpdateInitialize();
                FirmwareUpdateSendData();
                FirmwareUpdateStart();
            }
            finally
            {
                Close();
            }

            // The device drops off the bus after the update starts. Clearing Found makes
            // FindDevice wait for it to enumerate again before reading the new information into
            // DeviceInfoAfter.
            Found = false;
            FindDevice();

            GetDeviceInfo(false);

            if (resetAfterFlash)
            {
                if (!ResetDevice(DeviceResetType.DefaultFactoryReset))
                {
                    throw new Exception("Error: Device Reset");
                }

                // The clock reboots after the reset as well.
                Found = false;
                FindDevice();
                GetDeviceInfo(false);
            }

            commanderCOM.Close();

            // The finished log still describes the device as it was before the flash, with
            // FirmwareComment given as the new firmware.
            Logger.UpdateFinished(DeviceInfoBefore, FirmwareComment, Credentials);
        }

        /// <summary>
        /// Sends code 0xF6 with the reset type as the first data byte: 0x00 for a default reset,
        /// 0x01 for a hard reset. It makes up to 10 attempts with no delay between them. Exceptions
        /// are only printed. It returns true after the first reply with status 0x00 and leaves the
        /// port open.
        /// </summary>
        public Boolean ResetDevice(DeviceResetType deviceResetType)
        {
            Int32 retries = 10;
            Boolean response = false;

            while (retries-- > 0)
            {
                try
                {
                    if (commanderCOM == null || !commanderCOM.IsOpen)
                    {
                        Connect();
                    }

                    Command command = new Command
                    {
                        StartDelemiter = Command.StartDelemiters.Instruction,
                        CommandAddress = 0x80,
                        CommandCode = 0xF6,
                        CommandData = new byte[]
                        {
                             (byte)deviceResetType,
                            0x00
                        }
                    };

                    if (commanderCOM.SendCommand(command))
                    {
                        Command receivedCommand = commanderCOM.ReceiveCommand();

                        if (receivedCommand != null && receivedCommand.CommandData[0] == 0x00)
                        {
                            response = true;
                            // Zero makes the next check of retries-- > 0 fail, which ends the
                            // loop.
                            retries = 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return response;
        }
    }
}
