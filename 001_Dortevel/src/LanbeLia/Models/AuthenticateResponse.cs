/*
 * Adds a token and an expiration time to ServiceResponse, with the expiration time defaulting to 1
 * when absent.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models
{
    public class AuthenticateResponse : ServiceResponse
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("expirationTime")]
        public int ExpirationTime { get; set; } = 1;
    }
}
