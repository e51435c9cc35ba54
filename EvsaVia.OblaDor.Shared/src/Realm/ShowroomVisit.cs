/*
 * Stores one buyer's visit to an exhibitor's showroom as a Realm object; each property reads and
 * writes through Accessor under the field name given by MapTo, and related photos and scans are
 * kept as lists.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using Realms;

namespace EvsaVia.OblaDor.Realm
{
    /// <summary>
    /// Realm object for showroom visit data, partitioned by buyer
    /// </summary>
    public partial class ShowroomVisit : IRealmObject
    {
        [PrimaryKey]
        [MapTo("_id")]
        public ObjectId Id { get => Accessor.Id; set => Accessor.Id = value; }

        /// <summary>
        /// Mapped to the partition field, so the buyer id decides which synced partition holds the
        /// visit; Required keeps it from being null.
        /// </summary>
        [Required]
        [MapTo("_partition")]
        public string BuyerId { get => Accessor.BuyerId; set => Accessor.BuyerId = value; }

        [MapTo("marketId")]
        public int MarketId { get => Accessor.MarketId; set => Accessor.MarketId = value; }

        [Required]
        [MapTo("exhibitorCoreBrandId")]
        public string ExhibitorCoreBrandId { get => Accessor.ExhibitorCoreBrandId; set => Accessor.ExhibitorCoreBrandId = value; }

        [MapTo("initialActivityType")]
        public string InitialActivityType { get => Accessor.InitialActivityType; set => Accessor.InitialActivityType = value; }

        [MapTo("timestamp")]
        public DateTimeOffset Timestamp { get => Accessor.Timestamp; set => Accessor.Timestamp = value; }

        /// <summary>
        /// Get-only, so photos are added to or removed from this list rather than replaced by
        /// assigning a new list.
        /// </summary>
        [MapTo("photos")]
        public IList<ShowroomPhoto> Photos => Accessor.Photos;

        [MapTo("showroomScans")]
        public IList<ShowroomScan> ShowroomScans => Accessor.ShowroomScans;
    }
}
