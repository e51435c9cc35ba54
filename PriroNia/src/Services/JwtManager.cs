/*
 * Stores two JWTs through ISecureStorage and decodes their payloads into metadata objects. One is
 * an MSAL token and the other is an identity-server login token. The getters and setters only
 * forward to secure storage. ClearAllJwts removes both tokens in one call. The two metadata
 * methods use JwtSecurityTokenHandler.ReadToken. That call only decodes the token and does not
 * check its signature or lifetime. Each claim is copied as a raw string, so for example exp stays
 * the numeric text from the payload.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Interfaces;
using PriroNia.Models;

namespace PriroNia.Services
{
    public class JwtManager : IJwtManager
    {
        private readonly ISecureStorage secureStorage;

        public JwtManager(ISecureStorage secureStorage)
        {
            this.secureStorage = secureStorage;
        }

        /// <summary>
        /// Returns whatever secure storage holds; this class does no caching.
        /// </summary>
        public async Task<string> GetStoredMsalJWT()
        {
            return await secureStorage.GetMSALToken();
        }

        /// <summary>
        /// Overwrites any MSAL token stored before.
        /// </summary>
        public async Task SetStoredMsalJWT(string msalJwt)
        {
            await secureStorage.SetMSALToken(msalJwt);
        }

        public async Task<string> GetStoredVelvizaJWT()
        {
            // The Velviza token is kept in the storage slot for the identity-server login token.
            return await secureStorage.GetIdentityServerLoginToken();
        }

        public async Task SetStoredVelvizaJWT(string velvizaJwt)
        {
            await secureStorage.SetIdentityServerLoginToken(velvizaJwt);
        }

        /// <summary>
        /// Removes both stored tokens. The two removal calls are not awaited here.
        /// </summary>
        public void ClearAllJwts()
        {
            secureStorage.RemoveMSALToken();
            secureStorage.RemoveIdentityServerLoginToken();
        }

        /// <summary>
        /// Maps the claims of an MSAL token onto MsalJwtMetadata fields, one claim type per field.
        /// </summary>
        public MsalJwtMetadata GetMsalJwtMetadata(string jwtToken)
        {
            var tokenHandler = new JwtSecurityTokenHandler();

            // ReadToken throws on a string that is not a well-formed token. If the result is not a
            // JwtSecurityToken, the as cast gives null and the next token.Claims access throws
            // NullReferenceException.
            var token = tokenHandler.ReadToken(jwtToken) as JwtSecurityToken;

            // Each field takes the first claim of its type. A missing claim gives null through
            // ?.Value, and any later duplicate of the same type is ignored.
            return new MsalJwtMetadata()
            {
                Exp = token.Claims.FirstOrDefault(c => c.Type == "exp")?.Value,
                Nbf = token.Claims.FirstOrDefault(c => c.Type == "nbf")?.Value,
                Ver = token.Claims.FirstOrDefault(c => c.Type == "ver")?.Value,
                Iss = token.Claims.FirstOrDefault(c => c.Type == "iss")?.Value,
                Sub = token.Claims.FirstOrDefault(c => c.Type == "sub")?.Value,
                Aud = token.Claims.FirstOrDefault(c => c.Type == "aud")?.Value,
                Acr = token.Claims.FirstOrDefault(c => c.Type == "acr")?.Value,
                Iat = token.Claims.FirstOrDefault(c => c.Type == "iat")?.Value,
                AuthTime = token.Claims.FirstOrDefault(c => c.Type == "auth_time")?.Value,
                ExtensionTermsAccepted = token.Claims.FirstOrDefault(c => c.Type == "extension_TermsAccepted")?.Value,
                Email = token.Claims.FirstOrDefault(c => c.Type == "email")?.Value,
                Name = token.Claims.FirstOrDefault(c => c.Type == "name")?.Value,
                GivenName = token.Claims.FirstOrDefault(c => c.Type == "given_name")?.Value,
                FamilyName = token.Claims.FirstOrDefault(c => c.Type == "family_name")?.Value,
                Tid = token.Claims.FirstOrDefault(c => c.Type == "tid")?.Value
            };
        }

        /// <summary>
        /// Does the same decoding as GetMsalJwtMetadata, but maps onto VelvizaJWTMetadata, which
        /// has a different set of claims.
        /// </summary>
        public VelvizaJWTMetadata GetVelvizaJwtMetadata(string jwtToken)
        {
            var tokenHandler = new JwtSecurityTokenHandler();

            var token = tokenHandler.ReadToken(jwtToken) as JwtSecurityToken;
            // Single-valued claims use FirstOrDefault, so they are null when missing and only the
            // first is kept when repeated.
            return new VelvizaJWTMetadata()
            {
                Iss = token.Claims.FirstOrDefault(c => c.Type == "iss")?.Value,
                Nbf = token.Claims.FirstOrDefault(c => c.Type == "nbf")?.Value,
                Iat = token.Claims.FirstOrDefault(c => c.Type == "iat")?.Value,
                Exp = token.Claims.FirstOrDefault(c => c.Type == "exp")?.Value,
                Aud = token.Claims.Where(c => c.Type == "aud").Select(c => c.Value).ToList(),
                Scope = token.Claims.Where(c => c.Type == "scope").Select(c => c.Value).ToList(),
                Amr = token.Claims.Where(c => c.Type == "amr").Select(c => c.Value).ToList(),
                ClientId = token.Claims.FirstOrDefault(c => c.Type == "client_id")?.Value,
                Sub = token.Claims.FirstOrDefault(c => c.Type == "sub")?.Value,
                AuthTime = token.Claims.FirstOrDefault(c => c.Type == "auth_time")?.Value,
                Idp = token.Claims.FirstOrDefault(c => c.Type == "idp")?.Value,
                Role = token.Claims.FirstOrDefault(c => c.Type == "role")?.Value,
                InternalAcc = token.Claims.FirstOrDefault(c => c.Type == "internalacc")?.Value,
                BuyerReferenceId = token.Claims.FirstOrDefault(c => c.Type == "buyer_reference_id")?.Value,
                BuyerId = token.Claims.FirstOrDefault(c => c.Type == "buyer_id")?.Value,
                CredentialingStatus = token.Claims.FirstOrDefault(c => c.Type == "credentialing_status")?.Value,
                AppuserProfileId = token.Claims.FirstOrDefault(c => c.Type == "appuser_profile_id")?.Value
            };
        }
    }
}
