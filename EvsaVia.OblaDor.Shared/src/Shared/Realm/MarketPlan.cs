/*
 * Every property of this stored market-plan record reads and writes through Accessor instead of a
 * backing field, and MapTo gives each one its stored field name. The two lists have getters only,
 * so callers change their contents in place. All the other properties carry DoNotNotify, so
 * PropertyChanged weaves no change notification into their setters.
 */
#nullable enable
using System;
using System.Collections.Generic;
using EvsaVia.OblaDor.Realm;
using MongoDB.Bson;
using PropertyChanged;
using Realms;

namespace EvsaVia.OblaDor.Shared.Realm;
#pragma warning disable CA1819 // Properties should not return arrays - Realm does not allow IEnumerable<T> return types

/// <summary>
/// Represents a buyer's plan for a single exhibitor at a market.
/// </summary>
public partial class MarketPlan : IRealmObject
{
    /// <summary>
    /// As the primary key, each stored plan needs a distinct Id.
    /// </summary>
    [MapTo("_id")]
    [PrimaryKey]
    [DoNotNotify]
    public ObjectId Id
    {
        get => Accessor.Id;
        set => Accessor.Id = value;
    }

    /// <summary>
    /// Stored as "_exhibitor_id", so queries against stored data use that name rather than the
    /// property name.
    /// </summary>
    [MapTo("_exhibitor_id")]
    [DoNotNotify]
    public ExhibitorInfo? Exhibitor
    {
        get => Accessor.Exhibitor;
        set => Accessor.Exhibitor = value;
    }

    /// <summary>
    /// Buyer partition key
    /// </summary>
    [MapTo("_partition")]
    [Required]
    [DoNotNotify]
    public string? BuyerId
    {
        get => Accessor.BuyerId;
        set => Accessor.BuyerId = value;
    }

    [MapTo("customSort")]
    [DoNotNotify]
    public int CustomSort
    {
        get => Accessor.CustomSort;
        set => Accessor.CustomSort = value;
    }

    [MapTo("isHidden")]
    [DoNotNotify]
    public bool IsHidden
    {
        get => Accessor.IsHidden;
        set => Accessor.IsHidden = value;
    }

    [MapTo("marketId")]
    [DoNotNotify]
    public int MarketId
    {
        get => Accessor.MarketId;
        set => Accessor.MarketId = value;
    }

    [MapTo("notes")]
    [DoNotNotify]
    public string? Notes
    {
        get => Accessor.Notes;
        set => Accessor.Notes = value;
    }

    /// <summary>
    /// With no setter, visits are added or removed through the returned list; this property has no
    /// DoNotNotify, unlike the scalar properties.
    /// </summary>
    [MapTo("showroomVisits")]
    public IList<ShowroomVisit> ShowroomVisits => Accessor.ShowroomVisits;

    [MapTo("schedule")]
    [DoNotNotify]
    public MarketPlanSchedule? Schedule
    {
        get => Accessor.Schedule;
        set => Accessor.Schedule = value;
    }

    /// <summary>
    /// List of <see cref="ObjectId" /> identifying the brands of this plan.
    /// </summary>
    [MapTo("_brand_ids")]
    public IList<ObjectId> Brands => Accessor.Brands;

    /// <summary>
    /// The time this plan was created.
    /// </summary>
    [MapTo("createdOn")]
    [DoNotNotify]
    public DateTimeOffset CreatedOn
    {
        // DateTimeOffset keeps the creation time's UTC offset.
        get => Accessor.CreatedOn;
        set => Accessor.CreatedOn = value;
    }
}
