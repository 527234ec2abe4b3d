/*
 * Maps one current purchase from JSON, keeping the quantity and both dates as raw strings rather
 * than parsed numbers or dates.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class ComprasVigentes
    {
        [JsonProperty("codigoDeProducto")]
        public string CodigoDeProducto { get; set; }
        [JsonProperty("cantidadDeCompra")]
        public string CantidadDeCompra { get; set; }
        [JsonProperty("fechaDeCompra")]
        public string FechaDeCompra { get; set; }
        [JsonProperty("vigenciaDeCompra")]
        public string VigenciaDeCompra { get; set; }
        /// <summary>
        /// Defaults to comprasVigentes when the JSON lacks a type key.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; } = "comprasVigentes";
    }
}
