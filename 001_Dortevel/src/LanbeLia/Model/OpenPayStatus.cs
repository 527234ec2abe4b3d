using Newtonsoft.Json;

namespace LanbeLia.Model
{
    /// <summary>
    /// The "status" object of a membership card or subscription. Nothing reads it; callers go by
    /// the numeric status of MembershipSubscriptionInfoResponse instead.
    /// </summary>
    public class OpenPayStatus
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
