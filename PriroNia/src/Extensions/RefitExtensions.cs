/*
 * Creates Refit REST clients for an interface type from either a base URL or an existing
 * HttpClient. Both overloads use Newtonsoft.Json for serialization.
 */
using Refit;
using System.Net.Http;

namespace PriroNia.Extensions
{
    public static class RefitExtensions
    {
        public static T For<T>(
            string hostUrl)
        {
            return RestService.For<T>(hostUrl, GetNewtonsoftJsonRefitSettings());
        }

        public static T For<T>(
            HttpClient client)
        {
            return RestService.For<T>(client, GetNewtonsoftJsonRefitSettings());
        }

        public static RefitSettings GetNewtonsoftJsonRefitSettings()
        {
            return new RefitSettings(contentSerializer: new NewtonsoftJsonContentSerializer());
        }
    }
}
