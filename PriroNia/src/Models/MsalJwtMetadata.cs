/*
 * Holds JWT claim values, all as strings: registered claims such as Exp, Nbf, Iat, Iss, Sub and
 * Aud, plus name and email claims. Time claims therefore need parsing before any comparison.
 */
namespace PriroNia.Models
{
    public class MsalJwtMetadata
    {
        public string Exp { get; set; }
        public string Nbf { get; set; }
        public string Ver { get; set; }
        public string Iss { get; set; }
        public string Sub { get; set; }
        public string Aud { get; set; }
        public string Acr { get; set; }
        public string Iat { get; set; }
        public string AuthTime { get; set; }
        public string ExtensionTermsAccepted { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Tid { get; set; }
    }
}
