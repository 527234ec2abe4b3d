using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// Reply to the Firebase token exchange (POST /loginOAuth), with or without the extra profile
    /// fields. Read the same way as LoginResponse; when the server needs more account data it
    /// answers with an error whose ingresaDatos is true instead.
    /// </summary>
    public class LoginOAuthResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("tarjeta")]
        public string Tarjeta { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
