/*
 * Registers the realm object types from the app and shared realm namespaces with RealmSchema's
 * default types, so a realm opened without an explicit schema includes them. Initialize makes one
 * AddDefaultTypes call per type: sixteen from EvsaVia.OblaDor.Realm and fourteen from the shared
 * realm namespaces. A type not listed here is not part of that default schema, so each new realm
 * class has to be added to this list. Names such as BadgeScan and ShowroomVisit also exist as
 * Mongo classes, but the using directives here resolve them to the realm types.
 */
using System.Runtime.CompilerServices;
using Realms;
using Realms.Schema;

// EvsaVia.OblaDor realm
using EvsaVia.OblaDor.Realm;

// EvsaVia.OblaDor.Shared realm
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Location;
using EvsaVia.OblaDor.Shared.Realm.Category;
using EvsaVia.OblaDor.Shared.Realm.Brand;

internal class RealmModuleInitializer
{
    /// <summary>
    /// Preserve keeps this method when the linker trims unused code.
    /// </summary>
    [Preserve]
    public static void Initialize()
    {
        // EvsaVia.OblaDor realm
        RealmSchema.AddDefaultTypes(typeof(BadgeScan));
        RealmSchema.AddDefaultTypes(typeof(ExhibitorFilters));
        RealmSchema.AddDefaultTypes(typeof(FilterInfo));
        RealmSchema.AddDefaultTypes(typeof(ExhibitorInfo));
        RealmSchema.AddDefaultTypes(typeof(CompanyInformation));
        RealmSchema.AddDefaultTypes(typeof(ContactInfo));
        RealmSchema.AddDefaultTypes(typeof(Showroom));
        RealmSchema.AddDefaultTypes(typeof(ShowSpecialInfo));
        RealmSchema.AddDefaultTypes(typeof(Market));
        RealmSchema.AddDefaultTypes(typeof(DisplayAttribute));
        RealmSchema.AddDefaultTypes(typeof(ConcurrentMarket));
        RealmSchema.AddDefaultTypes(typeof(ConcurrentMarketPeriod));
        RealmSchema.AddDefaultTypes(typeof(ProductScan));
        RealmSchema.AddDefaultTypes(typeof(ShowroomPhoto));
        RealmSchema.AddDefaultTypes(typeof(ShowroomScan));
        RealmSchema.AddDefaultTypes(typeof(ShowroomVisit));

        // EvsaVia.OblaDor.Shared realm
        RealmSchema.AddDefaultTypes(typeof(AppConfiguration));
        RealmSchema.AddDefaultTypes(typeof(AppVersion));
        RealmSchema.AddDefaultTypes(typeof(MarketPlan));
        RealmSchema.AddDefaultTypes(typeof(MarketPlanSchedule));
        RealmSchema.AddDefaultTypes(typeof(ShowroomNote));
        RealmSchema.AddDefaultTypes(typeof(UserRegistration));
        RealmSchema.AddDefaultTypes(typeof(Building));
        RealmSchema.AddDefaultTypes(typeof(Floor));
        RealmSchema.AddDefaultTypes(typeof(Location));
        RealmSchema.AddDefaultTypes(typeof(CategoryLevel1));
        RealmSchema.AddDefaultTypes(typeof(CategoryLevel2));
        RealmSchema.AddDefaultTypes(typeof(CategoryLevel3));
        RealmSchema.AddDefaultTypes(typeof(Channel));
        RealmSchema.AddDefaultTypes(typeof(Brand));
    }
}
