/*
 * Contract for a settings provider. It can be initialized, given a user asynchronously, and read
 * as raw objects by setting name, and it raises initialization and change events.
 */
using PriroNia.Common.Helpers;
using PriroNia.Common.Models;
using System;
using System.Threading.Tasks;

namespace PriroNia.Interfaces
{
    public interface IAppDynamicSettingsProvider
    {
        void Initialize();

        Task SetUserAsync(User user);

        object GetProviderSpecificValue(string settingName);

        event AsyncEventHandler<EventArgs> ClientInitializedAsync;
        event EventHandler<SettingChangedEventArgs> SettingChanged;
    }
}
