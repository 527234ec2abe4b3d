using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// Member profile from GET /perfil and POST /editarPerfil. The keys match the ones the
    /// requests send (nombre, apellidoPaterno, ...). FechaNacimiento is the short "d" date of
    /// es-MX ("dd/MM/yyyy"), Genero is "H", "M" or "O", and Nivel is the server id of the level
    /// (as MyLevelResponse.NivelActual). Visitas and Puntos are kept as the server's strings.
    /// </summary>
    public class ProfileResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("apellidoPaterno")]
        public string ApellidoPaterno { get; set; }

        [JsonProperty("apellidoMaterno")]
        public string ApellidoMaterno { get; set; }

        [JsonProperty("correo")]
        public string Correo { get; set; }

        [JsonProperty("celular")]
        public string Celular { get; set; }

        [JsonProperty("genero")]
        public string Genero { get; set; }

        [JsonProperty("fechaNacimiento")]
        public string FechaNacimiento { get; set; }

        /// <summary>
        /// Reads as false when the key is absent, which locks profile editing.
        /// </summary>
        [JsonProperty("puedeModificarDatos")]
        public bool PuedeModificarDatos { get; set; }

        [JsonProperty("visitas")]
        public string Visitas { get; set; }

        [JsonProperty("puntos")]
        public string Puntos { get; set; }

        [JsonProperty("tarjeta")]
        public string Tarjeta { get; set; }

        [JsonProperty("nivel")]
        public string Nivel { get; set; }
    }
}
