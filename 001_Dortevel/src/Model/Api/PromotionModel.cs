using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// Promotion as sent by GET /promociones. Id is a string here and is parsed to int when it is
    /// copied into Dortevel.Model.Promotion, so it must be numeric. The three images are URLs.
    /// </summary>
    public class PromotionModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        [JsonProperty("imagenDetalle")]
        public string ImagenDetalle { get; set; }

        [JsonProperty("imagenHome")]
        public string ImagenHome { get; set; }
    }
}
