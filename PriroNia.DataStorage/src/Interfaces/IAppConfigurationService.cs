/*
 * Exposes the stored app configuration entries and a separate seller link string.
 */
using System.Collections.Generic;
using EvsaVia.OblaDor.Shared.Realm;

namespace PriroNia.DataStorage.Interfaces
{
    public interface IAppConfigurationService
    {
        IList<AppConfiguration> GetConfigurations();

        string GetSellerLink();
    }
}
