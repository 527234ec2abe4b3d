using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class UserGameData
    {
        [JsonProperty("codigoUsuario")]
        public string CodigoUsuario { get; set; }
        [JsonProperty("nombre")]
        public string Nombre { get; set; }
        [JsonProperty("puntos")]
        public int Puntos { get; set; }

        [JsonIgnore]
        public string PuntosString => Puntos.ToString();
    }
}
