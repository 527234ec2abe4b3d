/*
 * Holds a single token string read from the JSON token key.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class TokenModel
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
