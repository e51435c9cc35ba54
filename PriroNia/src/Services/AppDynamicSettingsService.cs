/*
 * Exposes feature flags and numeric settings read from a dynamic settings provider, converting
 * each raw provider value through the DynamicSettingAttribute registered for its name. The
 * constructor indexes the attributes by feature flag name, keeps the provider's user in step with
 * authentication events, and relays provider setting changes as SettingsUpdated with converted old
 * and new values. BeginInitialize starts the provider; when the provider reports its client is
 * ready, IsInitialized is set and ServiceInitializedAsync is raised. GetValue and the typed
 * properties read the provider's current value on every call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IAuthService = PriroNia.Interfaces.IAuthService;
using IAppDynamicSettingsProvider = PriroNia.Interfaces.IAppDynamicSettingsProvider;
using IAppDynamicSettingsService = PriroNia.Common.Interfaces.IAppDynamicSettingsService;
using IDynamicSettingAttributesProvider = PriroNia.Interfaces.IDynamicSettingAttributesProvider;
using ITimeProfilerService = PriroNia.Common.Interfaces.ITimeProfilerService;
using SettingsProviderException = PriroNia.Exceptions.SettingsProviderException;
using IUser = PriroNia.Common.Models.User;
using DynamicSettingAttribute = PriroNia.Helpers.DynamicSettingAttribute;
using Common = PriroNia.Common.Constants;
using PriroNia.Events;
using PriroNia.Common.Helpers;
using PriroNia.Common.Models;

namespace PriroNia.Services
{
    // Inside the namespace, so that it wins over the class PriroNia.App.
    using App = PriroNia.Constants.FeatureFlags;

    /// <inheritdoc/>
    public class AppDynamicSettingsService : IAppDynamicSettingsService
    {
        private readonly IAppDynamicSettingsProvider appDynamicSettingProvider;
        private readonly ITimeProfilerService timeProfilerService;
        /// <summary>
        /// Maps each feature flag name to the attribute that converts its provider value; built
        /// once in the constructor and read by GetValue and the SettingChanged handler.
        /// </summary>
        private readonly IDictionary<string, DynamicSettingAttribute> dynamicSettingAttributesByName;

        /// <inheritdoc/>
        public bool MenuOptionsFlag => (bool)GetValue(App.MenuOptions);
        public bool SelveLixBrandingFlag => (bool)GetValue(App.SelveLixBranding);
        public bool BetaSellerFunctionalityFlag => (bool)GetValue(App.BetaSellerFunctionality);
        public bool ForceAppUpdateFlag => (bool)GetValue(App.ForceAppUpdate);
        public bool StartupTextFlag => (bool)GetValue(App.StartupText);
        public long MinimumStorageBytes => (long)GetValue(App.MinimumStorageBytes);
        public long LowStorageBytes => (long)GetValue(App.LowStorageBytes);
        public double PhotoHeightPixelsForWeb => (double)GetValue(App.PhotoHeightPixelsForWeb);
        public double PhotoWidthPixelsForWeb => (double)GetValue(App.PhotoWidthPixelsForWeb);
        
        /// <inheritdoc/>
        public event AsyncEventHandler<EventArgs> ServiceInitializedAsync;
        /// <summary>
        /// Raised only for settings that have a registered attribute, carrying the old and new
        /// values after conversion.
        /// </summary>
        public event EventHandler<SettingUpdatedEventArgs> SettingsUpdated;

        /// <inheritdoc/>
        public bool IsInitialized { get; private set; }

        public AppDynamicSettingsService(IAuthService authService, IAppDynamicSettingsProvider appDynamicSettingProvider, IDynamicSettingAttributesProvider dynamicSettingAttributesProvider, ITimeProfilerService timeProfilerService)
        {
            this.appDynamicSettingProvider = appDynamicSettingProvider;
            this.timeProfilerService = timeProfilerService;

            // Subscribed in the constructor, ahead of any BeginInitialize call, so the provider's
            // ready callback reaches this service.
            this.appDynamicSettingProvider.ClientInitializedAsync += this.AppDynamicSettingProvider_ClientInitializedAsync;

            //Get setting attributes
            var settingAttributes = dynamicSettingAttributesProvider.GetAttributes();

            // Dictionary.Add throws on a duplicate FeatureFlagName, so each flag can have only one
            // attribute.
            this.dynamicSettingAttributesByName = new Dictionary<string, DynamicSettingAttribute>(settingAttributes.Count);
            foreach (var attr in settingAttributes)
            {
                this.dynamicSettingAttributesByName.Add(attr.FeatureFlagName, attr);
            }

            // A failed auto login clears the provider's user.
            authService.OnUserAutoLogInFailed += async (_, e) => await appDynamicSettingProvider.SetUserAsync(null);

            // Only a non-anonymous user is handed to the provider; an anonymous sign-in leaves the
            // provider's current user as it was.
            authService.OnUserAuthenticated += async (_,e) =>
            {
                if (!e.User.IsAnonymous)
                    {
                        await appDynamicSettingProvider.SetUserAsync(e.User);
                    }
            };

            // The provider's user is cleared only when the user signing out was not anonymous.
            authService.OnUserDeauthenticated += async (_,e) =>
            {
                if (!e.User.IsAnonymous)
                {
                    await appDynamicSettingProvider.SetUserAsync(null);
                }
            };

            // Changes for names without an attribute are ignored.
            this.appDynamicSettingProvider.SettingChanged += (_, e) =>
            {
                if (this.dynamicSettingAttributesByName.ContainsKey(e.Name))
                {
                    var attr = this.dynamicSettingAttributesByName[e.Name];
                    this.SettingsUpdated?.Invoke(this, new SettingUpdatedEventArgs(e.Name, attr.GetValue(e.OldProviderSpecificValue), attr.GetValue(e.NewProviderSpecificValue)));
                }
            };
        }

        /// <summary>
        /// Invoked by the dynamicSettingProvider, once settings are pulled from the provider and available.
        /// </summary>
        private async Task AppDynamicSettingProvider_ClientInitializedAsync(object a, EventArgs e)
        {
            var timeEvent = timeProfilerService.Start(GetType(), nameof(AppDynamicSettingProvider_ClientInitializedAsync));
            try
            {
                // IsInitialized is set before the event is raised, so handlers already see the
                // service as initialized.
                this.IsInitialized = true;
                if (this.ServiceInitializedAsync != null)
                {
                    await this.ServiceInitializedAsync.Invoke(this, e);
                }
            }
            finally
            {
                // Timing is stopped even when a handler throws.
                timeProfilerService.Stop(timeEvent);
            }
        }

        /// <inheritdoc/>
        public void BeginInitialize()
        {
            var timeEvent = timeProfilerService.Start(GetType(), nameof(BeginInitialize));
            try
            {
                // IsInitialized is set only by the provider's ready callback, so this check
                // applies once the provider has reported ready.
                if (this.IsInitialized)
                    throw new SettingsProviderException($"Unexpected scenario: service is already initialized.");

                this.appDynamicSettingProvider.Initialize();
            }
            finally
            {
                timeProfilerService.Stop(timeEvent);
            }
        }

        /// <inheritdoc/>
        public object GetValue(string settingName)
        {
            // Unknown names throw SettingsProviderException instead of returning a default.
            if (!this.dynamicSettingAttributesByName.ContainsKey(settingName))
                throw new SettingsProviderException($"Unexpected scenario: setting with name: [{settingName}] does not exist.");

            var attr = this.dynamicSettingAttributesByName[settingName];
            // The raw value is fetched from the provider on each call and not cached here.
            var providerValue = this.appDynamicSettingProvider.GetProviderSpecificValue(settingName);

            // Process value and return
            return attr.GetValue(providerValue);
        }
    }
}
