namespace Pelratec.BasisTransport
{
	/// <summary>
	/// Primary sync source choices; an unset value selects MobileDevice (0).
	/// </summary>
	public enum PrimarySyncOptions
	{
		MobileDevice = 0,
		DiskFile,
		UserSelect

	}
}
