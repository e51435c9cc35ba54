using System.Threading.Tasks;
using PriroNia.Common.Models;
using PriroNia.Models;

namespace PriroNia.Interfaces
{
    public interface IJwtManager
    {
        Task<string> GetStoredMsalJWT();

        Task SetStoredMsalJWT(string msalJwt);

        Task<string> GetStoredVelvizaJWT();

        Task SetStoredVelvizaJWT(string velvizaJwt);

        /// <summary>
        /// The MSAL and Velviza tokens are stored separately. This is the single call that clears
        /// all of them.
        /// </summary>
        void ClearAllJwts();

        MsalJwtMetadata GetMsalJwtMetadata(string jwtToken);

        VelvizaJWTMetadata GetVelvizaJwtMetadata(string jwtToken);
    }
}
