/*
 * Classifies exceptions as internet outages or timeouts. It matches Realm Sync AppException status
 * codes and HResults, and a WebException HResult. Platform subclasses can add their own outage
 * checks. The timeout check is also one of the shared outage checks, so every exception
 * IsInternetTimeout accepts is also accepted by IsInternetOutage.
 */
using System;
using System.Net;
using PriroNia.Common.Interfaces;
using Realms.Sync.Exceptions;

namespace PriroNia.Services
{
    public abstract class InternetOutageHelperBase : IInternetOutageHelper
    {
        /// <summary>
        /// Compared with WebException.HResult. The unchecked cast is needed because the hex literal
        /// is larger than int.MaxValue.
        /// </summary>
        private readonly int FAILED_TO_CONNECT_EXCEPTION_HRESULT = unchecked((int)0x80131509);

        /// <summary>
        /// These codes are compared after AppException.StatusCode is cast to short.
        /// </summary>
        private const short REALM_CUSTOM_HTTPS_STATUS_CODE_INTERNET_OFFLINE = 998;
        private const short REALM_CUSTOM_HTTPS_STATUS_CODE_SOCKET_CLOSED = 999;
        private const int REALM_CUSTOM_TIMEOUT_HRESULT = unchecked((int)0x80131500);

        /// <summary>
        /// Subclasses supply platform checks. Because of the short-circuit OR, these run only when
        /// none of the shared checks match.
        /// </summary>
        protected abstract bool IsPlatformSpecificInternetOutageException(Exception exc);

        public bool IsInternetOutage(Exception exc)
        {
            // Shared checks run first, then the platform-specific ones.
            return IsPlatformIndependentInternetOutageException(exc) || IsPlatformSpecificInternetOutageException(exc);
        }

        public bool IsInternetTimeout(Exception exc)
        {
            return IsAppExceptionTimeout(exc);
        }

        private bool IsPlatformIndependentInternetOutageException(Exception exc)
        {
            return IsAppExceptionInternetOffline(exc) ||
                   IsAppExceptionSocketClosed(exc) ||
                   IsWebExceptionFailedToConnect(exc) ||
                   IsAppExceptionTimeout(exc);
        }

        private bool IsAppExceptionInternetOffline(Exception exc)
        {
            // A StatusCode with no value counts as a non-match, not an error.
            return exc is AppException exception && exception.StatusCode.HasValue &&
                   (short) exception.StatusCode.Value == REALM_CUSTOM_HTTPS_STATUS_CODE_INTERNET_OFFLINE;
        }

        private bool IsAppExceptionSocketClosed(Exception exc)
        {
            return exc is AppException exception && exception.StatusCode.HasValue &&
                   (short) exception.StatusCode.Value == REALM_CUSTOM_HTTPS_STATUS_CODE_SOCKET_CLOSED;
        }

        private bool IsWebExceptionFailedToConnect(Exception exc)
        {
            // Any other exception type, or a WebException with a different HResult, returns false.
            return exc is WebException exception && exception.HResult == FAILED_TO_CONNECT_EXCEPTION_HRESULT;
        }

        private bool IsAppExceptionTimeout(Exception exc)
        {
            // Timeouts are matched by HResult, not by StatusCode.
            return exc is AppException exception && exception.HResult == REALM_CUSTOM_TIMEOUT_HRESULT;
        }
    }
}
