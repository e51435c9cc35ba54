/*
 * Orders market plan entries on the one column named at construction, either "BrandName" or
 * "DateAdded", and reverses every result when descending.
 */
using System;
using System.Collections.Generic;
using PriroNia.DataStorage.Models;

namespace PriroNia.Models
{ 
    public class MarketItineraryComparer : IComparer<MarketPlanModel>
    {
        private readonly bool sortAscending;
        private readonly string columnToSortOn;

        public MarketItineraryComparer(bool sortAscending, string columnToSortOn)
        {
            this.sortAscending = sortAscending;
            this.columnToSortOn = columnToSortOn;
        }

        /// <summary>
        /// Null entries come before non-null ones when ascending and after them when descending,
        /// and two nulls tie. Any other column name throws ArgumentOutOfRangeException, but only
        /// once two non-null entries are compared.
        /// </summary>
        public int Compare(MarketPlanModel x, MarketPlanModel y)
        {
            if (x == null)
            {
                return y == null ? 0 : this.ApplySortDirection(-1);
            }

            if (y == null)
            {
                return this.ApplySortDirection(1);
            }

            switch (this.columnToSortOn)
            {
                case "BrandName":
                    return this.ApplySortDirection(this.SortByBrandName(x, y));
              
                case "DateAdded":
                    return this.ApplySortDirection(this.SortByDateAdded(x,y));

                default:
                    throw new ArgumentOutOfRangeException($"Can't sort on column {this.columnToSortOn}");
            }
        }

        private int SortByBrandName(MarketPlanModel x, MarketPlanModel y)
        {
            // String.CompareTo uses the current culture's rules.
            return x.BrandName.CompareTo(y.BrandName);
        }

        /// <summary>
        /// Entries without a date sort before dated ones.
        /// </summary>
        private int SortByDateAdded(MarketPlanModel x, MarketPlanModel y)
        {
            // Dates are compared by their actual value, so the order follows the time.
            return Nullable.Compare(x.DateAdded, y.DateAdded);
        }

        /// <summary>
        /// Negation flips the order: when descending, a -1 that means x first becomes 1, so y goes
        /// first, and 0 stays a tie.
        /// </summary>
        private int ApplySortDirection(int result)
        {
            return this.sortAscending ? result : (result * -1);
        }
    }
}
