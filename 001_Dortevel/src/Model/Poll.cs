using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dortevel.Model
{
    /// <summary>
    /// A poll ("reto") with its questions; Activo is 0 once the user has answered it.
    /// </summary>
    public class Poll
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("nombre")]
        public string Nombre { get; set; }
        [JsonProperty("imagen")]
        public string Imagen { get; set; }
        [JsonProperty("orden")]
        public int Orden { get; set; }
        [JsonProperty("totalPreguntas")]
        public int TotalPreguntas { get; set; }
        [JsonProperty("activo")]
        public int Activo { get; set; }
        [JsonProperty("preguntas")]
        public List<Question> PreguntasList { get; set; }
    }
}
