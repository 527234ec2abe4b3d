using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// Reply to the email sign-in (POST /login). App.SaveLoginInfo stores Id as the user id,
    /// Tarjeta as the virtual card number and Token as the bearer token.
    /// </summary>
    public class LoginResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("tarjeta")]
        public string Tarjeta { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
