namespace Pelratec.BasisTransport
{
	/// <summary>
	/// Mobile device lifecycle states, from Inactive (0) through DisconnectWithoutEject (8).
	/// </summary>
	public enum MobileDeviceStatus
	{
		Inactive = 0,
		Activating,
		Active,
		ActiveWithNewData,
		Ejecting,
		EjectRequested,
		Ejected,
		ActivateRequested,
		DisconnectWithoutEject,
	}
}
