/*
 * Declares Archive, an empty model with only a parameterless constructor.
 */
namespace Client.Models
{
    public class Archive
    {
        public Archive()
        {
        }
    }
}
