/*
 * One catalog product read from JSON. The price and the current user's rating stay strings as
 * sent, while the overall rating is a double.
 */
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
        [JsonProperty("descripcion")]
        public string Description { get; set; }
        [JsonProperty("precio")]
        public string Price { get; set; }
        /// <summary>
        /// Average of all users' ratings; ProductsCatalogItemTemplate draws it as stars.
        /// </summary>
        [JsonProperty("calificacion")]
        public double RatingValue { get; set; }
        /// <summary>
        /// A string, unlike RatingValue, and null when the key is absent.
        /// </summary>
        [JsonProperty("calificacionUsuario")]
        public string RatingValueCurrentUser { get; set; }
    }
}
