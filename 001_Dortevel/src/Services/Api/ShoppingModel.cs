/*
 * Holds one shopping entry that Newtonsoft.Json fills from lowercase snake_case JSON keys. Every
 * field, including the date and points, arrives as text, so callers parse those before computing
 * with them.
 */
using Newtonsoft.Json;

namespace Dortevel.Services.Api
{
    public class ShoppingModel
    {
        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("origen")]
        public string Origen { get; set; }

        [JsonProperty("color_hex")]
        public string ColorHex { get; set; }

        [JsonProperty("color_rgba")]
        public string ColorRgba { get; set; }

        [JsonProperty("fecha")]
        public string Fecha { get; set; }

        [JsonProperty("puntos")]
        public string Puntos { get; set; }
    }
}
