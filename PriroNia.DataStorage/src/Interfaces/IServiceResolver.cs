namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// A Service Locator-like interface to resolve services given the service type. Used when we currently create a service instance
    /// ourselves and do not have a service resolver at that point of the application. This kind of interface is needed to
    /// resolve services in the PriroNia.DataStorage library, as we cannot directly depend on the concrete
    /// implementations that are located in the iOS/Android applications.
    /// </summary>
    public interface IServiceResolver
    {
        /// <summary>
        /// Resolves the IAnalyticsService.
        /// </summary>
        /// <returns>The analytics service.</returns>
        IAnalyticsService ResolveAnalyticsService();
    }
}
