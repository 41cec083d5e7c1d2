namespace Pelratec.BasisTransport
{
	/// <summary>
	/// Device kinds; an unset value is ThumbDrive (0), not NoDevice (3).
	/// </summary>
	public enum DeviceTypes
	{
		ThumbDrive = 0,
		MobileDevice,
		FixedPath,
		NoDevice,
	}
}
