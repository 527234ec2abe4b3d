/*
 * Groups the current prizes and current purchases arrays of one reply, tagged by a type string
 * that defaults to Meliponas.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class Meliponas
    {
        [JsonProperty("premiosVigentes")]
        public PremiosVigentes[] Premios { get; set; }

        [JsonProperty("comprasVigentes")]
        public ComprasVigentes[] Compras { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; } = "Meliponas";
    }
}
