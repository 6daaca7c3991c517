// Stand-in for the serial link of BRADEDEX.Communication, a library of the clock's maker that no
// registry serves: in place of a COM port it talks to the StandInClock attached at that port number.
namespace BRADEDEX.Communication
{
    public class CommanderCOM
    {
        private readonly byte _comPort;
        private StandInClock _clock;
        private Command _answer;

        public CommanderCOM(byte comPort, int baudRate)
        {
            _comPort = comPort;
        }

        public bool IsOpen
        {
            get { return _clock != null; }
        }

        /// <summary>
        /// True when a clock is attached at the port.
        /// </summary>
        public bool Open()
        {
            _clock = StandInClock.AtPort(_comPort);
            return IsOpen;
        }

        public void Close()
        {
            _clock = null;
            _answer = null;
        }

        public bool SendCommand(Command command)
        {
            if (!IsOpen)
            {
                return false;
            }

            _answer = _clock.Answer(command);
            return true;
        }

        /// <summary>
        /// The clock's answer to the last command; null when there is none.
        /// </summary>
        public Command ReceiveCommand()
        {
            Command answer = _answer;
            _answer = null;
            return answer;
        }
    }
}
