/*
 * Contract for connectivity checks built on Xamarin.Essentials types. It offers a current
 * snapshot, per-transport tests, a change event and an awaitable wait for internet access.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PriroNia.Common.Interfaces
{
    public interface IConnectivity
    {
        bool IsInternetAccessAvailable { get; }

        NetworkAccess NetworkAccess { get; }

        bool IsConnectedToWifi();

        bool IsConnectedToCellular();

        bool IsConnectedToBluetooth();

        bool IsConnectionUnknown();

        ConnectionProfile CurrentActiveConnection();

        event System.EventHandler<Events.NetworkAccessChangedEventArgs> NetworkAccessChanged;

        /// <summary>
        /// Both durations are in milliseconds, one for a positive result and one for a negative
        /// result, and the answer arrives as an awaited bool.
        /// </summary>
        Task<bool> WaitForInternetAccessAsync(int positiveResultDurationMs, int negativeResultDurationMs);
    }
}
