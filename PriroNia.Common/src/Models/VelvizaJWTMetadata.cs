/*
 * Plain property bag of token metadata: every member is a public get/set auto-property with no
 * validation, time-like members such as Nbf, Iat, Exp and AuthTime are kept as strings, and Aud,
 * Scope and Amr are lists that stay null until assigned.
 */
using System.Collections.Generic;

namespace PriroNia.Common.Models
{
    public class VelvizaJWTMetadata
    {
        public string Iss { get; set; }
        public string Nbf { get; set; }
        public string Iat { get; set; }
        public string Exp { get; set; }
        public List<string> Aud { get; set; }
        public List<string> Scope { get; set; }
        public List<string> Amr { get; set; }
        public string ClientId { get; set; }
        public string Sub { get; set; }
        public string AuthTime { get; set; }
        public string Idp { get; set; }
        public string Role { get; set; }
        public string InternalAcc { get; set; }
        public string BuyerReferenceId { get; set; }
        public string BuyerId { get; set; }
        public string CredentialingStatus { get; set; }
        public string AppuserProfileId { get; set; }
    }
}
