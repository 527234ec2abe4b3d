/*
 * Common reply envelope. Result stays an untyped object, so Newtonsoft leaves JSON objects and
 * arrays in it as JToken instances.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models
{
    public class ServiceResponse
    {
        [JsonProperty("result")]
        public object Result { get; set; }

        [JsonProperty("response")]
        public bool Response { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
