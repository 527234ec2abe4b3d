using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class Product
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("nombre")]
        public string Name { get; set; }
        [JsonProperty("imagen")]
        public string Image { get; set; }
        [JsonProperty("calificacionUsuario")]
        public string RatingValueCurrentUser { get; set; }
    }
}
