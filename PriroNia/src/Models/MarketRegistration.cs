/*
 * Turns a buyer market into read-only display values: a title from the city, a subtitle of season
 * and compact date range, a channel list, and a background image URL chosen by the registration
 * flag. IsRegistered is the only settable value and starts false. Equality and hashing use Id
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PriroNia.DataStorage.Models;

#nullable enable
namespace PriroNia.Models
{
    public class MarketRegistration

    {
        public string? Id { get; }
        public string? City { get; }
        public string? Season { get; }
        public int? MarketId { get; }
        public DateTime Start { get; }
        public DateTime End { get; }
        public IList<string>? Channels { get; }
        public bool IsRegistered { get; set; }
        public string? RegisteredBackgroundImageUrl { get; }
        public string? UnRegisteredBackgroundImageUrl { get; }
        public string? RegistrationUrl { get; }

        public string Title => $"{City} market";
        public string Subtitle => $"{Season} • {GetDateRangeText()}";
        public string Details => string.Join(", ", Channels);
        public string? ImageName => !IsRegistered ? UnRegisteredBackgroundImageUrl : RegisteredBackgroundImageUrl;
        public string CityUpper => City.ToUpper();


        /// <summary>
        /// Private, so code outside the class must supply a BuyerMarket to create an instance.
        /// </summary>
        private MarketRegistration()
        {
        }

        public MarketRegistration(BuyerMarket buyerMarket)
        {
            // A null buyer market leaves every value null or default, with Start and End at
            // DateTime.MinValue.
            if (buyerMarket != null)
            {
                Id = buyerMarket.Market.Id.ToString();
                City = buyerMarket.ChannelName;
                Season = buyerMarket.Market.Season;
                MarketId = buyerMarket.MarketId;
                if (buyerMarket.Market.FromDate.HasValue)
                {
                    // DateTimeOffset.DateTime keeps the clock time as given and drops the offset.
                    // A missing date leaves DateTime.MinValue.
                    Start = buyerMarket.Market.FromDate.Value.DateTime;
                }

                if (buyerMarket.Market.ToDate.HasValue)
                {
                    End = buyerMarket.Market.ToDate.Value.DateTime;
                }

                Channels = buyerMarket.Market.Categories;
                IsRegistered = false;
                RegisteredBackgroundImageUrl = buyerMarket.Market.RegisteredBackgroundImageUrl;
                UnRegisteredBackgroundImageUrl = buyerMarket.Market.UnRegisteredBackgroundImageUrl;
                RegistrationUrl = buyerMarket.Market.RegistrationLink;
            }
        }

        /// <summary>
        /// Months and years are compared separately. The start gets its year only when the years
        /// differ, and the end gets its month only when the months differ.
        /// </summary>
        private string GetDateRangeText()
        {
            bool differentMonths = Start.Month != End.Month;
            bool differentYears = Start.Year != End.Year;

            string start = this.GetDateRangeTextElement(true, differentMonths, differentYears);
            string end = this.GetDateRangeTextElement(false, differentMonths, differentYears);

            string dateRange = start + "-" + end;
         
            return dateRange;
        }

        /// <summary>
        /// The resulting patterns are: one month gives "mmm d-d yyyy", two months of one year give
        /// "mmm d-mmm d yyyy", and different years give "mmm d yyyy-mmm d yyyy". Month names follow
        /// the current culture and are lowercased.
        /// </summary>
        private string GetDateRangeTextElement(bool start, bool differentMonths, bool differentYears)
        {
            StringBuilder sb = new StringBuilder();

            if (start)
            {
                sb.Append(Start.ToString("MMM d").ToLower());
                if (differentYears)
                    sb.AppendFormat(Start.ToString(" yyyy"));
            }
            else
            {
                if (differentMonths)
                    sb.AppendFormat(End.ToString("MMM ").ToLower());
                
                sb.AppendFormat(End.ToString("d yyyy"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only Id is compared, so registrations with the same Id string are equal even if
        /// IsRegistered or other values differ. GetHashCode uses the same Id to stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is MarketRegistration registration &&
                   registration.Id.Equals(this.Id);
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
