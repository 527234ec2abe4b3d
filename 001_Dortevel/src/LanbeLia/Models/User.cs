/*
 * Maps a user record whose JSON keys are mostly Spanish, such as nombre and apePat, onto
 * properties with mixed English and Spanish names.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models
{
    public class User
    {
        /// <summary>
        /// FirebaseToken binds to the firebase_id key, so the property name and the key differ.
        /// </summary>
        [JsonProperty("firebase_id")]
        public string FirebaseToken { get; set; }

        [JsonProperty("nickname")]
        public string Apodo { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("apePat")]
        public string ApellidoPaterno { get; set; }

        [JsonProperty("apeMat")]
        public string ApellidoMaterno { get; set; }

        [JsonProperty("genero")]
        public string Genero { get; set; }

        /// <summary>
        /// Bound to numero_miembro. C# code refers to it as MemeberNumber.
        /// </summary>
        [JsonProperty("numero_miembro")]
        public string MemeberNumber { get; set; }

        [JsonProperty("fecha_ingreso")]
        public string AdmissionDate { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Password binds to passwd and is written whenever the object is serialized, since it
        /// carries no ignore attribute.
        /// </summary>
        [JsonProperty("passwd")]
        public string Password { get; set; }

        [JsonProperty("celular")]
        public string Celular { get; set; }

        [JsonProperty("telefono")]
        public string Telefono { get; set; }

        /// <summary>
        /// Membership status, name and icon are all kept as strings.
        /// </summary>
        [JsonProperty("membresia_estatus")]
        public string MembershipStatus { get; set; }

        [JsonProperty("membresia_nombre")]
        public string MembershipName { get; set; }

        [JsonProperty("membresia_icono")]
        public string MembershipIcon { get; set; }
    }
}
