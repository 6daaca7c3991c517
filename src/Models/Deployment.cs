/*
 * Deployment model holding one product name, which DownloadViewModel checks for updates.
 */
namespace Client.Models
{
    public class Deployment
    {
        public string DownloadProductName { get; set; }

        public Deployment()
        {
        }
    }
}
