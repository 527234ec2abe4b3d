using Newtonsoft.Json;

namespace Dortevel.Model
{
    /// <summary>
    /// The user as the older API answers login and profile.
    /// </summary>
    public class UserModel
    {
        [JsonProperty("nombre")]
        public string Name { get; set; }
        [JsonProperty("correo")]
        public string Email { get; set; }
        [JsonProperty("apellidos")]
        public string LastName { get; set; }
        [JsonProperty("fechaNacimiento")]
        public string BirthDay { get; set; }
        [JsonProperty("puedeActualizarFechaNacimiento")]
        public bool PuedeActualizarFechaNacimiento { get; set; }
    }
}
