namespace Pelratec.BasisTransport
{
	/// <summary>
	/// Switching choices; EjectMobileDevice is zero, so an unset value means eject.
	/// </summary>
	public enum DeviceSwitchOption
	{
		EjectMobileDevice = 0,
		SwitchWithoutEject,
		DoNotSwitch,
	}
}
