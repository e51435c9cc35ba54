using System;

namespace PriroNia.Extensions
{
    public static class LongExtensions
    {
        private const long BytesInAKibibyte = 1024;

        private static readonly string[] KibibyteQuanitiesAscending = new[]
        {
        "KB", "MB", "GB", "TB", "PB", "EB"
        };

        /// <summary>
        /// Uses steps of 1024: 1536 gives "1.50 KB" and 1048576 gives "1.00 MB". Anything under
        /// 1024, negatives included, prints as plain bytes.
        /// </summary>
        public static string FormatBytes(this long bytes)
        {
            // Don't deal with negatives here. Flag however you want if you need to.

            if (bytes < BytesInAKibibyte)
            {
                return $"{bytes} B";
            }

            int expAsRoundedInt = (int) (Math.Log(bytes) / Math.Log(BytesInAKibibyte));//rounding to no decimal place (meaning discarding the remainder, NOT round up or down)

            string printable =
                $"{bytes / Math.Pow(BytesInAKibibyte, expAsRoundedInt):F2} {KibibyteQuanitiesAscending[expAsRoundedInt - 1]}"; //-1 reducing one here to lookup units, because we're 1 step removed from b (bytes) (which we handled above)
            return printable;
        }
    }
}
