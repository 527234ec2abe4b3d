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

        /// <summary>
        /// Set by the leaderboard screens on the signed-in player's row, which they highlight.
        /// </summary>
        [JsonIgnore]
        public bool IsCurrentUser { get; set; }
    }
}
