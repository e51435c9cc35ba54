/*
 * Shared base for the data services. It stores the four injected dependencies once, in readonly
 * protected fields that subclasses use to query and subscribe.
 */
using PriroNia.DataStorage.Interfaces;

namespace PriroNia.DataStorage.Services
{
    public class BaseDataService
    {
        protected readonly IDataService dataService;
        protected readonly IDataSource dataSource;
        protected readonly IDataSubscriptionProvider dataSubscriptionProvider;
        protected readonly IServiceResolver serviceResolver;

        public BaseDataService(
            IDataService dataService,
            IDataSource dataSource,
            IDataSubscriptionProvider dataSubscriptionProvider,
            IServiceResolver serviceResolver)
        {
            this.dataService = dataService;
            this.dataSource = dataSource;
            this.dataSubscriptionProvider = dataSubscriptionProvider;
            this.serviceResolver = serviceResolver;
        }

        /// <summary>
        /// The analytics service is resolved through the resolver on every call, so no instance is
        /// fixed at construction.
        /// </summary>
        protected IAnalyticsService GetAnalyticsService() => serviceResolver.ResolveAnalyticsService();
    }
}
