using Newtonsoft.Json;

namespace Dortevel.Model
{
    /// <summary>
    /// Envelope status shared by replies of the older API, e.g. AppRateResponse; callers compare
    /// Status with 200.
    /// </summary>
    public class BaseModel
    {
        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
