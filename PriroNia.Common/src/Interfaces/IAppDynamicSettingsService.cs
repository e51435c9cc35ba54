/*
 * Contract for settings that can change at runtime. Initialization starts with BeginInitialize and
 * is reported through an awaitable event and IsInitialized. Updates are raised through
 * SettingsUpdated. Values are read either by name through GetValue, which returns object, or
 * through typed feature flags, storage thresholds and photo dimensions.
 */
using System;
using PriroNia.Common.Helpers;
using PriroNia.Common.Models;
namespace PriroNia.Common.Interfaces
{
    public interface IAppDynamicSettingsService
    {
        event AsyncEventHandler<EventArgs> ServiceInitializedAsync;
        event EventHandler<SettingUpdatedEventArgs> SettingsUpdated;

        void BeginInitialize();
        bool IsInitialized { get; }
        object GetValue(string settingName);

        //Feature flags
        bool MenuOptionsFlag { get; }
        bool SelveLixBrandingFlag { get; }
        bool BetaSellerFunctionalityFlag { get; }
        //Updates
        bool ForceAppUpdateFlag { get; }
        bool StartupTextFlag { get; }
        /// <summary>
        /// Both thresholds are long byte counts, so values above 2 GB fit without overflow.
        /// </summary>
        long MinimumStorageBytes { get; }
        long LowStorageBytes { get; }
        double PhotoHeightPixelsForWeb { get;  }
        double PhotoWidthPixelsForWeb { get; }
    }
}
