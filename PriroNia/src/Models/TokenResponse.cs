// Summary: Model required for token response.

using Newtonsoft.Json;

namespace PriroNia.Models
{
    public class TokenResponse
    {
        /// <summary>
        /// Json.NET maps these snake_case keys from the token response JSON.
        /// </summary>
        [JsonProperty("access_token")]
        public string access_token { get; set; }

        /// <summary>
        /// Deserializes into an int, so a non-numeric value makes deserialization fail.
        /// </summary>
        [JsonProperty("expires_in")]
        public int expires_in { get; set; }

        [JsonProperty("token_type")]
        public string token_type { get; set; }
    }
}
