/*
 * Lists the busy states; the default zero value is NotBusy.
 */
namespace PriroNia.Models
{
	public enum BusyMode
	{
		NotBusy,
		TakingPhoto,
		LoadingThumbnail
	}
}
