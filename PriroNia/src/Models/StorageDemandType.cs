namespace PriroNia.Models
{
	/// <summary>
	/// The operation a disk-space check is made for.
	/// </summary>
	public enum StorageDemandType
	{
		Launch,
		InitialOnBoarding,
		GuestMode,
		ActivateAccount,
		Login,
		NavigateToMarket,
		TakePhoto
	}
}
