/*
 * List of notifications. ListaNotificaciones has no JsonProperty, so Json.NET matches its key by
 * name, ignoring case. Each Notif carries its id, title, message and date as strings.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class NotificationsResponse
    {
        public Notif[] ListaNotificaciones { get; set; }
    }

    public class Notif
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("titulo")]
        public string Titulo { get; set; }
        [JsonProperty("mensaje")]
        public string Mensaje { get; set; }
        [JsonProperty("fecha")]
        public string Fecha { get; set; }
    }
}
