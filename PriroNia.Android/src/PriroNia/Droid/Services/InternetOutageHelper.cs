using System;
using System.Net.Http;
using System.Net.Sockets;
using PriroNia.Services;

namespace PriroNia.Droid.Services
{
    /// <summary>
    /// Adds the failures the platform's network stack reports when the device is offline or the
    /// host can't be reached: a name that doesn't resolve, a network or host that is unreachable,
    /// a refused or timed-out connection, or an HTTP request that timed out.
    /// </summary>
    public class InternetOutageHelper : InternetOutageHelperBase
    {
        protected override bool IsPlatformSpecificInternetOutageException(Exception exc)
        {
            // The cause is usually wrapped (HttpRequestException around a SocketException, a
            // cancelled task around a TimeoutException), so the whole chain is looked at.
            for (var e = exc; e != null; e = e.InnerException)
            {
                if (e is HttpRequestException http &&
                    (http.HttpRequestError == HttpRequestError.NameResolutionError ||
                     http.HttpRequestError == HttpRequestError.ConnectionError))
                {
                    return true;
                }

                if (e is SocketException socket && IsOutageSocketError(socket.SocketErrorCode))
                {
                    return true;
                }

                if (e is TimeoutException)
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsOutageSocketError(SocketError error)
        {
            switch (error)
            {
                case SocketError.HostNotFound:
                case SocketError.TryAgain:
                case SocketError.NetworkDown:
                case SocketError.NetworkUnreachable:
                case SocketError.HostUnreachable:
                case SocketError.ConnectionRefused:
                case SocketError.TimedOut:
                    return true;
                default:
                    return false;
            }
        }
    }
}
