namespace Pelratec.BasisTransport
{
	/// <summary>
	/// Directory activation states; an unset value reads as Inactive (0).
	/// </summary>
	public enum DirectoryStatus
	{
		Inactive = 0,
		Active,
		ActivateRequested,
	}
}
