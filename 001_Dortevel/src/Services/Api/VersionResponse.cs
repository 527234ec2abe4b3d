/*
 * Extends ServiceResponse with one version string per platform, read from the JSON keys "android"
 * and "ios".
 */
using Newtonsoft.Json;

namespace Dortevel.Services.Api
{
    public class VersionResponse : LanbeLia.Models.ServiceResponse
    {
        [JsonProperty("android")]
        public string Android { get; set; }

        [JsonProperty("ios")]
        public string IOS { get; set; }
    }
}
