/*
 * Three pages named as navigation targets; CameraPage is zero, the default.
 */
namespace PriroNia.Models
{
	public enum NavigationPageType
	{
		CameraPage,
		ShowroomGalleryPage,
		MarketHomePage
	}
}
