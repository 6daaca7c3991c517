// Replacement for the command frame of BRADEDEX.Communication, a library of the clock's maker that
// no registry serves: the members the Client sets and reads.
namespace BRADEDEX.Communication
{
    public class Command
    {
        public enum StartDelemiters
        {
            Instruction
        }

        public StartDelemiters StartDelemiter { get; set; }
        public byte CommandAddress { get; set; }
        public byte CommandCode { get; set; }
        public byte[] CommandData { get; set; }
    }
}
