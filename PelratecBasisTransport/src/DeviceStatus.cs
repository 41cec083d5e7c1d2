namespace Pelratec.BasisTransport
{
	/// <summary>
	/// Lists overall device states; the default zero value is NoDevices, and the rest count upward
	/// to TransferInProgress (10).
	/// </summary>
	public enum DeviceStatus
	{
		NoDevices = 0,
		MobileReady,
		ThumbReady,
		DiskFileReady,
		MobileNotReady,
		ThumbNotReady,
		DiskFileNotReady,
		MobileActivating,
		MobileEjecting,
		Error,
		TransferInProgress,

	}
}
