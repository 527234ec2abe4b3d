using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// One loyalty level. VisitasRequeridas is the visit threshold as a string (parsed with
    /// int.TryParse); Beneficios and BeneficiosVigentes are image sources shown in the benefits
    /// popups, and Imagen is the level's picture.
    /// </summary>
    public class LevelModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        [JsonProperty("visitasRequeridas")]
        public string VisitasRequeridas { get; set; }

        [JsonProperty("beneficios")]
        public string Beneficios { get; set; }

        [JsonProperty("beneficiosVigentes")]
        public string BeneficiosVigentes { get; set; }
    }
}
