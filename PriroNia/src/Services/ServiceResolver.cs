/*
 * Resolves the analytics service from the FreshMvvm container on first request and keeps that
 * instance for later calls.
 */
using PriroNia.DataStorage.Interfaces;

namespace PriroNia.Services
{
    public class ServiceResolver : IServiceResolver
    {
        private IAnalyticsService analyticsService;

        public IAnalyticsService ResolveAnalyticsService()
        {
            if (analyticsService == null)
            {
                analyticsService = FreshMvvm.FreshIOC.Container.Resolve<IAnalyticsService>();
            }

            return analyticsService;
        }
    }
}
