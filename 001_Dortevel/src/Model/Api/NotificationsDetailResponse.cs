using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// One entry of the message list from GET /notificaciones (LanbeLia client). Not the same type
    /// as Dortevel.Model.NotificationsDetailResponse, which the older Dortevel client reads for a
    /// single notification. Imagen is the picture App shows in a popup; TipoNps ("AP2" = app
    /// rating), DiasRespuesta (days between prompts), RequiereRespuesta and Id are the rating
    /// fields App.3 reads.
    /// </summary>
    public class NotificationsDetailResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        [JsonProperty("tipoNps")]
        public string TipoNps { get; set; }

        [JsonProperty("diasRespuesta")]
        public int DiasRespuesta { get; set; }

        [JsonProperty("requiereRespuesta")]
        public bool RequiereRespuesta { get; set; }
    }
}
