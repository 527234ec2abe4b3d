/*
 * A current promotion as it appears in promocionesVigentes: description, shared description,
 * image, coupon, validity, legal text and products. All of them are strings kept exactly as the
 * server sends them, and no date parsing happens here.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class PromocionesVigentes
    {
        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }
        [JsonProperty("descripcionCompartida")]
        public string DescripcionCompartida { get; set; }
        [JsonProperty("imagen")]
        public string Imagen { get; set; }
        [JsonProperty("cupon")]
        public string Cupon { get; set; }
        [JsonProperty("vigencia")]
        public string Vigencia { get; set; }
        [JsonProperty("legales")]
        public string Legales { get; set; }
        [JsonProperty("productos")]
        public string Productos { get; set; }
    }
}
