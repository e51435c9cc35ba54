/*
 * Downloads the store listing page at the URL a subclass supplies, records the request and its
 * timing, and passes the body to the subclass parser. On success it returns the parsed AppVersion.
 * A 404 response yields null. Other failure statuses, missing content, and read or parse errors
 * raise AppVersionException. Subclasses also supply the installed version and the way to open the
 * app in the store.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using PriroNia.Common.Interfaces;
using PriroNia.Common.Services;
using PriroNia.Exceptions;
using PriroNia.Interfaces;
using PriroNia.Models;

namespace PriroNia.Services
{
    /// <summary>
    /// Queries an app info from the appropriate app store (Play Store / App Store) and compares the version with the currently running app version.
    /// </summary>
    public abstract class AppVersionServiceBase : BaseService, IAppVersionService
    {
        public string CountryCode { get; set; } = "us";

        public abstract AppVersion InstalledAppVersion { get; }

        /// <summary>
        /// The app store listing URL
        /// </summary>
        protected abstract string AppStoreListingUrl { get; }

        /// <summary>
        /// Initializes a new AppVersionServiceBase.
        /// </summary>
        /// <param name="externalLoggingService">An external logging service to enable diagnostic logging.</param>
        protected AppVersionServiceBase(IExternalLoggingService externalLoggingService) : base(externalLoggingService) { }

        public async Task<AppVersion> GetAppStoreVersion()
        {
            AppVersion appInfo = null;
            string url = AppStoreListingUrl;

            using (var httpClient = new HttpClient())
            {
                // Captured before the request is sent, so the traced duration covers both the
                // request and the reading of the body.
                long requestStartTicks = DateTime.Now.Ticks;

                using (var response = await httpClient.GetAsync(url))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        if (response.Content == null)
                        {
                            // Missing content is treated as an error rather than as "no version",
                            // unlike a 404.
                            throw new AppVersionException($"Received empty content from the Play Store. Url={url}.");
                        }

                        // Wraps the read, the trace and the parse, so any failure among them
                        // surfaces as AppVersionException with the original exception as its inner
                        // exception.
                        try
                        {
                            string content = await response.Content.ReadAsStringAsync();
                            long requestStopTicks = DateTime.Now.Ticks;

                            // Logs no request headers and passes 0 for both size arguments. The
                            // response body is passed as the content.
                            TraceHttpRequest(url,
                                             response.RequestMessage.Method.ToString(),
                                             requestHeaders: null,  // don't log it
                                             response.StatusCode, 0, 0, content,
                                             additionalParameters: null,
                                             requestStartTicks, requestStopTicks);

                            appInfo = ParseAppInfoFromStoreResponse(content);
                        }
                        catch (Exception ex)
                        {
                            throw new AppVersionException($"Error parsing content from the Play Store. Url={url}.", ex);
                        }
                    }
                    else if (response.StatusCode != HttpStatusCode.NotFound)
                    {
                        throw new AppVersionException($"Received status code {response.StatusCode} from the Play Store. Url={url}.");
                    }
                }
            }
            // Null here means the listing returned 404.
            return appInfo;
        }

        protected abstract AppVersion ParseAppInfoFromStoreResponse(string content);

        public abstract Task OpenAppInStore(AppVersion appInfo);
    }
}
