using Newtonsoft.Json;

namespace Dortevel.Model
{
    /// <summary>
    /// One reason the app-rating questionnaire offers after the stars (RateAppPage's picker shows
    /// Descripcion); its Id goes back as idRespuesta.
    /// </summary>
    public class AppRateQuestionAnwser
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("respuesta")]
        public string Descripcion { get; set; }
    }
}
