/*
 * Builds registration badge QR codes as bitmap bytes and caches them in memory.
 * GetMarketRegistrationQrCode collects the badge id, event code, user names and account name into
 * a MarketRegistrationQrCodeInfo key. It builds the image on the first request for that key and
 * returns the cached bytes after that.
 */
using System.Collections.Generic;
using System.Linq;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Models;
using QRCoder;

namespace PriroNia.Services
{
    public class QrCodeService : IQrCodeService
    {
        /// <summary>
        /// Reuse depends on how MarketRegistrationQrCodeInfo defines equality. Entries are never
        /// removed.
        /// </summary>
        private readonly Dictionary<MarketRegistrationQrCodeInfo, byte[]> marketRegistrationQrCodesCache;
        /// <summary>
        /// Each QR module is drawn as a square 20 pixels on a side in the bitmap.
        /// </summary>
        private const int PixelsPerModule = 20;

        public QrCodeService()
        {
            marketRegistrationQrCodesCache = new Dictionary<MarketRegistrationQrCodeInfo, byte[]>();
        }

        public byte[] GetMarketRegistrationQrCode(BuyerMarket buyerMarket, User user)
        {
            // A missing market, registration or user gives an empty array rather than null.
            if (buyerMarket == null || buyerMarket.UserRegistration == null || user == null)
            {
                return new byte[] {};
            }

            var info = new MarketRegistrationQrCodeInfo(buyerMarket.UserRegistration.BadgeId,
                buyerMarket.Market.EventCode, user.FirstName, user.LastName, buyerMarket.UserRegistration.AccountName);

            // The image is built only on the first request for a given key.
            if (!marketRegistrationQrCodesCache.ContainsKey(info))
            {
                marketRegistrationQrCodesCache.Add(info, CreateMarketRegistrationQrCode(info));
            }

            return marketRegistrationQrCodesCache[info];
        }

        private byte[] CreateMarketRegistrationQrCode(MarketRegistrationQrCodeInfo marketRegistrationQrCodeInfo)
        {
            // The fields are joined with '$' in a fixed order. For example, badge 42, event X1,
            // names F and L, and account Acct give 42$X1$F$L$Acct. A null field becomes empty text
            // between separators.
            var text = string.Join("$", new[]
            {
                marketRegistrationQrCodeInfo.BadgeId.ToString(),
                marketRegistrationQrCodeInfo.EventCode,
                marketRegistrationQrCodeInfo.FirstName,
                marketRegistrationQrCodeInfo.LastName,
                marketRegistrationQrCodeInfo.AccountName
            });

            var generator = new QRCodeGenerator();

            // Error correction level Q lets the code still be read when roughly a quarter of it is
            // damaged.
            var qrCodeData = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q);

            var bitmapQrCode = new BitmapByteQRCode(qrCodeData);
            return bitmapQrCode.GetGraphic(PixelsPerModule);
        }
    }
}
