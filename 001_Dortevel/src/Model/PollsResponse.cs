/*
 * Polls reply: the encuestas array is read into Encuestas.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dortevel.Model
{
    public class PollsResponse
    {
        [JsonProperty("encuestas")]
        public List<Poll> Encuestas { get; set; }
    }
}
