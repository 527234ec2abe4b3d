using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// Store versions from GET /version, one per platform, e.g. "1.2.3". They are parsed with
    /// System.Version, so anything else skips the update prompt.
    /// </summary>
    public class AppVersionResponse
    {
        [JsonProperty("android")]
        public string Android { get; set; }

        [JsonProperty("ios")]
        public string Ios { get; set; }
    }
}
