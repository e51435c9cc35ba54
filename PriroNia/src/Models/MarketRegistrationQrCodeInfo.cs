/*
 * Carries the badge id, event code, names and account name read for a market registration, fixed
 * at construction. Two instances compare equal when all five values match, so they can serve as
 * dictionary keys or be de-duplicated.
 */
namespace PriroNia.Models
{
    public class MarketRegistrationQrCodeInfo
    {
        public MarketRegistrationQrCodeInfo(int badgeId, string eventCode, string firstName, string lastName, string accountName)
        {
            this.BadgeId = badgeId;
            this.EventCode = eventCode;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.AccountName = accountName;
        }

        public int BadgeId { get; }

        public string EventCode { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public string AccountName { get; }

        public override bool Equals(object obj)
        {
            // Strings are compared with ==, which is ordinal and case-sensitive, so "Ann" and
            // "ann" make the two objects unequal.
            return obj is MarketRegistrationQrCodeInfo info &&
                   info.BadgeId == this.BadgeId &&
                   info.EventCode == this.EventCode &&
                   info.FirstName == this.FirstName &&
                   info.LastName == this.LastName &&
                   info.AccountName == this.AccountName;
        }

        /// <summary>
        /// Summing the field hashes keeps this consistent with Equals: equal fields give equal
        /// sums. Because addition ignores order, swapped first and last names give the same hash.
        /// </summary>
        public override int GetHashCode() => this.BadgeId.GetHashCode() +
                                             this.EventCode.GetHashCode() +
                                             this.FirstName.GetHashCode() +
                                             this.LastName.GetHashCode() +
                                             this.AccountName.GetHashCode();
    }
}
