/*
 * Holds an image list key and display text for one device, stored unchanged.
 */
namespace Pelratec.BasisTransport
{
	public class DeviceInfo
	{
		public string imageListKey;
		public string text;

		public DeviceInfo(string imageKey, string description)
		{
			imageListKey = imageKey;
			text = description;
		}
	}
}
