/*
 * Maps a notification history reply. The historial array becomes Notificacion items whose ids,
 * dates and references all stay strings.
 */
using Newtonsoft.Json;
using System;

namespace Dortevel.Model
{
    public class HistoryResponse
    {
        [JsonProperty("historial")]
        public Notificacion[] Notificaciones { get; set; }

        /// <summary>
        /// Both classes default type to a fixed tag, which a type key in the JSON overrides.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; } = "Historial";
    }
    public class Notificacion
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }
        [JsonProperty("fecha")]
        public string Fecha { get; set; }
        [JsonProperty("referencia")]
        public string Referencia { get; set; }
        [JsonProperty("codigoUsuario")]
        public string CodigoUsuario { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; } = "Notificacion";
    }
}
