/*
 * Declares a service that returns market registration QR code bytes for a buyer market and a user.
 */
namespace PriroNia.Interfaces
{
	using PriroNia.Common.Models;
	using PriroNia.DataStorage.Models;

	public interface IQrCodeService
	{
		byte[] GetMarketRegistrationQrCode(BuyerMarket buyerMarket, User user);
	}
}
