namespace Client.Models
{
    /// <summary>
    /// Has no members; the Firmware filled in BradedexM3 is another type.
    /// </summary>
    public class Firmware
    {
        public Firmware()
        {
        }
    }
}
