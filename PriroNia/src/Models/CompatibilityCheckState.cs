/*
 * Compatibility check stages run from Initializing to Complete, and the default zero value is
 * Initializing.
 */
namespace PriroNia.Models
{
	public enum CompatibilityCheckState
	{
		Initializing,
		CheckingForDiskSpace,
		WaitingForInternetAccess,
		CheckingForAppUpdates,
		Complete
	}
}
