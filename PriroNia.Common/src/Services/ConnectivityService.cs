/*
 * Tracks the device's network access through Xamarin.Essentials and raises NetworkAccessChanged
 * only when the value actually changes. It maps the current connection profiles to one preferred
 * profile and offers a wait that races a change watcher against a timer to judge whether internet
 * access stays up or comes back.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriroNia.Common.Events;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using Xamarin.Essentials;

namespace PriroNia.Common.Services
{
    public class ConnectivityService : IConnectivity
    {
        NetworkAccess networkAccess;
        private readonly ITimeProfilerService timeProfilerService;
        private readonly IExternalLoggingService externalLoggingService;

        public ConnectivityService(ITimeProfilerService timeProfilerService, IExternalLoggingService externalLoggingService)
        {
            // Subscribes before the first read; the handler goes through the private setter, so
            // listeners only hear real changes.
            Connectivity.ConnectivityChanged += (_, e) => NetworkAccess = e.NetworkAccess;
            NetworkAccess = Connectivity.NetworkAccess;
            this.timeProfilerService = timeProfilerService;
            this.externalLoggingService = externalLoggingService;
        }


        /// <inheritdoc />
        public bool IsInternetAccessAvailable => networkAccess == NetworkAccess.Internet;

        public NetworkAccess NetworkAccess
        {
            get => networkAccess;
            private set
            {
                // Repeated reports of the same level raise no event; internet counts as available
                // only for NetworkAccess.Internet, not for constrained or local access.
                if (value != networkAccess)
                {
                    networkAccess = value;
                    NetworkAccessChanged?.Invoke(this, new NetworkAccessChangedEventArgs(IsInternetAccessAvailable, value));
                }
            }
        }

        /// <inheritdoc />
        public event EventHandler<NetworkAccessChangedEventArgs>? NetworkAccessChanged;

        /// <inheritdoc />
        public bool IsConnectedToWifi() =>
            Connectivity.ConnectionProfiles.Contains(Xamarin.Essentials.ConnectionProfile.WiFi);

        /// <inheritdoc />
        public bool IsConnectedToCellular() =>
            Connectivity.ConnectionProfiles.Contains(Xamarin.Essentials.ConnectionProfile.Cellular);

        /// <inheritdoc />
        public bool IsConnectedToBluetooth() =>
            Connectivity.ConnectionProfiles.Contains(Xamarin.Essentials.ConnectionProfile.Bluetooth);

        /// <inheritdoc />
        public bool IsConnectionUnknown() =>
            Connectivity.ConnectionProfiles.Contains(Xamarin.Essentials.ConnectionProfile.Unknown);

        /// <inheritdoc />
        public ConnectionProfile CurrentActiveConnection()
        {
            // Without full internet access the answer is Unknown even if a WiFi or cellular
            // profile is present.
            if (!IsInternetAccessAvailable)
            {
                return Xamarin.Essentials.ConnectionProfile.Unknown;
            }

            // Picks by fixed priority WiFi, then Cellular, then Bluetooth, so with WiFi and
            // Cellular both active WiFi is returned.
            return IsConnectedToWifi()
                ? Xamarin.Essentials.ConnectionProfile.WiFi
                : IsConnectedToCellular()
                    ? Xamarin.Essentials.ConnectionProfile.Cellular
                    : IsConnectedToBluetooth()
                        ? Xamarin.Essentials.ConnectionProfile.Bluetooth
                        : Xamarin.Essentials.ConnectionProfile.Unknown;
        }

        /// <inheritdoc />
        public async Task<bool> WaitForInternetAccessAsync(int positiveResultDurationMs, int negativeResultDurationMs)
        {
            // Start may return null when profiling is off; Stop accepts that null.
            var disposableEvent = timeProfilerService.Start(typeof(ConnectivityService), nameof(WaitForInternetAccessAsync));

            try
            {
                using var cancellationTokenSource = new CancellationTokenSource();

                // If online now, the watcher waits for a drop and the timer yields true after
                // positiveResultDurationMs; if offline, the watcher waits for internet and the
                // timer yields false after negativeResultDurationMs. Example: online with 3000 ms
                // and no drop gives true after 3 s; a drop after 1 s gives false at once.
                var currentNetworkAccessStatus = IsInternetAccessAvailable;
                var result = (await Task.WhenAny(
                    WaitForInternetAccessWorkerAsync(!currentNetworkAccessStatus, cancellationTokenSource.Token),
                    WaitForTimeoutWorkerAsync(currentNetworkAccessStatus ? positiveResultDurationMs : negativeResultDurationMs, currentNetworkAccessStatus, cancellationTokenSource.Token)
                )).Result;

                // Cancels the losing worker so its delay or polling loop ends and its handler is
                // unsubscribed.
                cancellationTokenSource.Cancel();

                return result;
            }
            finally
            {
                timeProfilerService.Stop(disposableEvent);
            }
        }


        async Task<bool> WaitForTimeoutWorkerAsync(int timeoutMilliseconds, bool resultAfterTimeout,
            CancellationToken cancellationToken)
        {
            try
            {
                // Cancellation is swallowed and the fixed result still returned; only the first
                // finished task's value is used.
                await Task.Delay(timeoutMilliseconds, cancellationToken);
            }
            catch (TaskCanceledException)
            {
            }

            return resultAfterTimeout;
        }

        async Task<bool> WaitForInternetAccessWorkerAsync(bool returnWhenValue, CancellationToken cancellationToken)
        {
            bool? result = null;
            Guid guid = System.Guid.NewGuid();

            // Records a value only when access reaches the awaited state; changes in the other
            // direction are ignored.
            EventHandler<NetworkAccessChangedEventArgs> eventHandler = (_, e) =>
            {
                if (e.IsInternetAccessAvailable == returnWhenValue)
                    result = returnWhenValue;
            };

            NetworkAccessChanged += eventHandler;

            try
            {
                // Polls the captured result every 50 ms rather than awaiting the event directly.
                while (!result.HasValue)
                {
                    await Task.Delay(50, cancellationToken);
                }
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                NetworkAccessChanged -= eventHandler;
            }

            // Returns false when cancelled; when woken it returns returnWhenValue itself, so false
            // when waiting for a drop.
            return result.HasValue && result.Value;
        }
    }
}
