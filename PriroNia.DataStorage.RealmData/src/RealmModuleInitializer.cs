using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using EvsaVia.OblaDor.Shared.Realm.Category;
using EvsaVia.OblaDor.Shared.Realm.Location;
using Realms.Schema;
using System;

/// <summary>
/// Registers every Realm model type with the default schema at startup.
/// </summary>
class RealmModuleInitializer
{
    [Realms.PreserveAttribute]
    public static void Initialize()
    {
        // Reference: https://docs.microsoft.com/en-us/dotnet/csharp/misc/cs3016
        // This is the managed C# equivalent that the mono AOT compiler generates for realm-wrappers.cpp
        // It is necessary to provide this initialization method since Xamarin builds the assembly with -p:PublishTrimmed=true which removes the method as unused
        RealmSchema.AddDefaultTypes(new Type[]
        {
            typeof(BadgeScan),
            typeof(ExhibitorFilters),
            typeof(FilterInfo),
            typeof(ExhibitorInfo),
            typeof(CompanyInformation),
            typeof(ContactInfo),
            typeof(Showroom),
            typeof(ShowSpecialInfo),
            typeof(Market),
            typeof(DisplayAttribute),
            typeof(ConcurrentMarket),
            typeof(ConcurrentMarketPeriod),
            typeof(ProductScan),
            typeof(ShowroomPhoto),
            typeof(ShowroomScan),
            typeof(ShowroomVisit),
            typeof(AppConfiguration),
            typeof(AppVersion),
            typeof(MarketPlan),
            typeof(MarketPlanSchedule),
            typeof(ShowroomNote),
            typeof(UserRegistration),
            typeof(Building),
            typeof(Floor),
            typeof(Location),
            typeof(CategoryLevel1),
            typeof(CategoryLevel2),
            typeof(CategoryLevel3),
            typeof(Channel),
            typeof(Brand)
        });
    }
}
