/*
 * Extends ServiceResponse with mensaje and tarjeta string fields bound from JSON.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models
{
    public class RegisterResponse : ServiceResponse
    {
        [JsonProperty("mensaje")]
        public string Mensaje { get; set; }

        [JsonProperty("tarjeta")]
        public string Tarjeta { get; set; }
    }
}
