/*
 * Pairs the Android and iOS version strings read from the JSON keys android and ios.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class AppVersion
    {
        [JsonProperty("android")]
        public string Android { get; set; }
        [JsonProperty("ios")]
        public string Ios { get; set; }
    }
}
