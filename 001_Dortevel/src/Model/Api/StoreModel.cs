using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// Store from GET /tiendas. Nothing in the first commit reads it yet (the stores view model
    /// is missing); the fields are what a map pin needs: a name (pin Label), an address (pin
    /// Address) and a position, plus the terrace flag that the StoresTerrazas push category
    /// filters on.
    /// </summary>
    public class StoreModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("direccion")]
        public string Direccion { get; set; }

        [JsonProperty("latitud")]
        public double Latitud { get; set; }

        [JsonProperty("longitud")]
        public double Longitud { get; set; }

        [JsonProperty("terraza")]
        public bool Terraza { get; set; }
    }
}
