using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// One entry of the message list from GET /notificaciones (LanbeLia client). Not the same type
    /// as Dortevel.Model.NotificationsDetailResponse, which the older Dortevel client reads for a
    /// single notification. Imagen is the picture App shows in a popup; TipoNps ("AP2" = app
    /// rating), DiasRespuesta (days between prompts), RequiereRespuesta and Id are the rating
    /// fields App.VerifyNpsCheck reads. Titulo, Mensaje, Fecha and DescripcionLarga (the long text that only some
    /// notifications have) are what the notifications list and detail pages show.
    /// </summary>
    public class NotificationsDetailResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        [JsonProperty("titulo")]
        public string Titulo { get; set; }

        [JsonProperty("mensaje")]
        public string Mensaje { get; set; }

        [JsonProperty("descripcionLarga")]
        public string DescripcionLarga { get; set; }

        [JsonProperty("fecha")]
        public string Fecha { get; set; }

        [JsonProperty("tipoNps")]
        public string TipoNps { get; set; }

        [JsonProperty("diasRespuesta")]
        public int DiasRespuesta { get; set; }

        [JsonProperty("requiereRespuesta")]
        public bool RequiereRespuesta { get; set; }
    }
}
