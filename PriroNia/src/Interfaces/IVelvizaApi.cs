using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PriroNia.Models;
using Refit;

namespace PriroNia.Interfaces
{
    /// <summary>
    /// The backend API (Refit client on Settings:OblaDorBaseUrl) that exchanges the identity token
    /// for the backend token.
    /// </summary>
    public interface IVelvizaApi
    {
        [Post("/token")]
        Task<TokenResponse> GetToken([HeaderCollection] IDictionary<string, string> headers, CancellationToken cancellationToken);
    }
}
