/*
 * Decides which types the time profiler measures. It uses a fixed list of interfaces and classes
 * and a comparer that also matches subtypes, so any implementation of a listed interface counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvsaVia.OblaDor.Realm;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.PageModels;

namespace PriroNia.Services
{
    public class TimeProfilerServiceHelper: ITimeProfilerServiceHelper
    {
        private readonly TypeEqualityComparer typeEqualityComparer;
        /// <summary>
        /// Adding a type here turns on profiling for that type and for every type assignable to it.
        /// </summary>
        private readonly IList<Type> typesToBeProfiled;

        public TimeProfilerServiceHelper()
        {
            typeEqualityComparer = new TypeEqualityComparer();

            typesToBeProfiled = new List<Type>
            {
                typeof(IDataSubscription<ShowroomVisit>),
                typeof(IDataSubscription<ShowroomPhoto>),
                typeof(IConnectivity),
                typeof(IDataService),
                typeof(IDataSource),
                typeof(IMarketPlanService),
                typeof(MarketsPageModel),
                typeof(IAuthService),
                typeof(CameraPageModel),
                typeof(StartupPageModel),
                typeof(App),
                typeof(IAppDynamicSettingsProvider),
                typeof(IAppDynamicSettingsService),
                typeof(IPhotoAlbumService),
                typeof(INotificationConfigService)
            };
        }

        public bool ShouldBeProfiled(Type type)
        {
            // Enumerable.Contains passes each list entry as x and the queried type as y. So a
            // class implementing IAuthService returns true, while typeof(object) returns false.
            return typesToBeProfiled.Contains(type, typeEqualityComparer);
        }
    }

    public class TypeEqualityComparer : EqualityComparer<Type>
    {
        /// <summary>
        /// True when y is x itself or derives from or implements x. The check is one-way, and a
        /// null x always gives false.
        /// </summary>
        public override bool Equals(Type x, Type y)
        {
            return x != null && (x == y || x.IsAssignableFrom(y));
        }

        public override int GetHashCode(Type obj)
        {
            return obj.GetHashCode();
        }
    }
}
