using Newtonsoft.Json;

namespace Dortevel.Model
{
    /// <summary>
    /// A prize the user has reached (MeliponasV2, "premiosVigentes"); MyBeesPage shows one
    /// giftItemView per prize with its name, picture and the points it took.
    /// </summary>
    public class PremiosVigentes
    {
        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        [JsonProperty("puntos")]
        public int Puntos { get; set; }
    }
}
