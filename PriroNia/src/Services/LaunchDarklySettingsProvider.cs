/*
 * Supplies dynamic app settings from LaunchDarkly feature flags. Initialize starts the shared
 * LdClient for an anonymous user keyed by device id, in the background and without waiting. When
 * startup finishes, the flags are cached in a dictionary and ClientInitializedAsync is awaited.
 * The cache is refreshed on each flag change, and SettingChanged is then raised. It is also
 * refreshed when SetUserAsync switches to a different user. GetProviderSpecificValue reads only
 * the cache, so it returns LdValue.Null until flags are loaded. SetUserAsync throws if called
 * before LdClient.Instance exists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PriroNia.Common.Exceptions;
using PriroNia.Common.Helpers;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Exceptions;
using PriroNia.Interfaces;

using System;
using LaunchDarkly.Client;
using LaunchDarkly.Xamarin;
using User = LaunchDarkly.Client.User;

namespace PriroNia.Services
{
    public class LaunchDarklySettingsProvider : IAppDynamicSettingsProvider
    {
        /// <summary>
        /// Raised after the flag cache has been refreshed for the changed key.
        /// </summary>
        public event EventHandler<SettingChangedEventArgs> SettingChanged;
        /// <summary>
        /// Awaited at the end of background startup, after the first flag load.
        /// </summary>
        public event AsyncEventHandler<EventArgs> ClientInitializedAsync;

        private readonly IAppSettings appSettings;
        private readonly ITimeProfilerService timeProfilerService;

        /// <summary>
        /// Replaced as a whole on each refresh, never edited in place. It starts empty, so lookups
        /// return LdValue.Null before the first load.
        /// </summary>
        private IDictionary<string, LdValue> allFlags;
        /// <summary>
        /// Built once with the device id as key. It is used at startup and again whenever
        /// SetUserAsync receives null.
        /// </summary>
        private readonly User anonymousLdUser;

        public LaunchDarklySettingsProvider(IAppSettings appSettings, IUserPreferences userPreferences,
            ITimeProfilerService timeProfilerService)
        {
            this.appSettings = appSettings;
            this.timeProfilerService = timeProfilerService;

            allFlags = new Dictionary<string, LdValue>();

            anonymousLdUser = User
                .Builder(userPreferences.DeviceId)
                .Anonymous(true)
                .Build();
        }

        /// <summary>
        /// Throws if the static LdClient.Instance already exists, so this must run only once per
        /// process.
        /// </summary>
        public void Initialize()
        {
            var startEvent = timeProfilerService.Start(GetType());
            try
            {
                if (LdClient.Instance != null)
                {
                    throw new SettingsProviderException("Unexpected scenario: LdClient is already initialized.");
                }

                var configuration = Configuration
                    .Default(appSettings.LaunchDarklyMobileKey);

                // The task is discarded, so this method returns before the client is ready. The
                // profiler here measures only the setup. An exception thrown inside
                // InitLdClientAsync after its first await does not reach this caller.
                _ = InitLdClientAsync(configuration, anonymousLdUser);
            }
            finally
            {
                timeProfilerService.Stop(startEvent);
            }
        }

        private async Task InitLdClientAsync(Configuration configuration, User user)
        {
            var startEvent = timeProfilerService.Start(GetType());

            try
            {
                // The static LdClient.Instance is expected to be set once this await completes;
                // the following check throws if it is not.
                await LdClient.InitAsync(configuration, user);

                if (LdClient.Instance == null)
                {
                    throw new SettingsProviderException(
                        "Unexpected scenario: LdClient is not initialized after LdClient.Async() returned.");
                }

                // The handler is attached before the first flag load, so later changes keep the
                // cache current.
                LdClient.Instance.FlagChanged += LdClient_FlagChanged;

                // Flags load only if the client reports itself initialized. Otherwise the cache
                // stays empty until a flag change or a user identify refreshes it.
                if (LdClient.Instance.Initialized)
                {
                    UpdateAllFlags();
                }

                // Checked for null because invoking an event with no subscribers would throw.
                if (ClientInitializedAsync != null)
                {
                    await ClientInitializedAsync.Invoke(this, new EventArgs());
                }
            }
            finally
            {
                timeProfilerService.Stop(startEvent);
            }
        }

        /// <summary>
        /// Copies the full flag set from the client into the cache. It throws if no client exists
        /// yet.
        /// </summary>
        private void UpdateAllFlags()
        {
            if (LdClient.Instance == null)
            {
                throw new SettingsProviderException("Unexpected scenario: LdClient is not initialized.");
            }
            allFlags = LdClient.Instance.AllFlags();
        }

        /// <summary>
        /// A null app user maps to the shared anonymous user. Otherwise a named user is built,
        /// keyed by AppUserId and carrying name and email.
        /// </summary>
        private User BuildLdUser(PriroNia.Common.Models.User user)
        {
            if (user == null)
            {
                return anonymousLdUser;
            }

            //https://docs.launchdarkly.com/sdk/features/user-attrs#mobile-user-attributes
            return User
                .Builder(user.AppUserId)
                .FirstName(user.FirstName)
                .LastName(user.LastName)
                .Email(user.Email)
                .Anonymous(false)
                .Build();
        }

        /// <summary>
        /// Returns the raw LdValue boxed as object. An unknown name gives LdValue.Null instead of
        /// throwing.
        /// </summary>
        public object GetProviderSpecificValue(string settingName)
        {
            return allFlags.ContainsKey(settingName)
                ? allFlags[settingName]
                : LdValue.Null;
        }

        public async Task SetUserAsync(PriroNia.Common.Models.User user)
        {
            if (LdClient.Instance == null)
            {
                throw new SettingsProviderException("Unexpected scenario: LdClient is not initialized.");
            }

            var ldUser = BuildLdUser(user);
            // Identifies again when anonymity differs, or when both users are named but the keys
            // differ; && binds before ||. For example, anonymous to user A identifies, A to A
            // skips, A to null identifies, and anonymous to anonymous skips.
            if (LdClient.Instance.User.Anonymous != ldUser.Anonymous ||
                !ldUser.Anonymous &&
                ldUser.Key != LdClient.Instance.User.Key)
            {
                await IdentifyAsync(ldUser);
            }
        }

        private async Task IdentifyAsync(User ldUser)
        {
            // The cache is reloaded only when the client reports that identifying changed
            // something.
            var changed = await LdClient.Instance.IdentifyAsync(ldUser);
            if (changed)
            {
                UpdateAllFlags();
            }
        }

        /// <summary>
        /// The cache is refreshed before the event is raised, so handlers that read
        /// GetProviderSpecificValue already see the new value.
        /// </summary>
        private void LdClient_FlagChanged(object sender, FlagChangedEventArgs e)
        {
            UpdateAllFlags();

            SettingChanged?.Invoke(this, new SettingChangedEventArgs(e.Key, e.NewValue, e.OldValue));
        }
    }
}
