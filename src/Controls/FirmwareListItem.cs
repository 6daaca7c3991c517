/*
 * List entry whose ToString returns Text, so list controls display that text.
 */
namespace Client.Controls
{
	public class FirmwareListItem
	{
        public string Text { get; set; }
        public bool ShouldReset { get; set; }

        public override string ToString()
        {
            return Text;
        }
	}
}
